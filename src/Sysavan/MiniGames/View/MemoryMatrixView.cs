/*
 * Redraws a memory-matrix board from a stored answer. Set decodes serializedAnswer into
 * CardGame.AnswersIndexModel, whose Indexes are the cell positions the player picked. SetValues
 * builds x*y cells in order: cells listed in places show the question's single picture, and picked
 * cells are coloured True when they are in places and False otherwise. TimeIsOver is pushed to
 * TimerView before the cells exist.
 */
using Sysavan.Core.Json;
using Sysavan.Domain.Games.Questions;
using Sysavan.MiniGames.CardGames;
using Sysavan.Presentation.HomePage.Home.Questions;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.MiniGames.View
{
    public class CardMemoryMatrixView : MonoBehaviour
    {
        public Image Forground;
        public Image Picture;
        public Color True;
        public Color False;

        int _id;

        bool _isSelected;

        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                Picture.sprite = CardPicture.SpritePicture(_id);
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                Forground.color = value ? True : False;
            }
        }
    }

    public class MemoryMatrixView : GameView
    {
        public Transform CardsParent;

        public GridLayoutGroup Grid;

        public GameObject Page;

        public CardMemoryMatrixView CardObject;

        Question _questionModel;

        Answer _answer;

        public CardGame.AnswersIndexModel _answerModel;

        public MemoryMatrixQuestion QuestionModel => (MemoryMatrixQuestion)_questionModel;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true with no picks, or when the pick count
        /// differs from places and every pick lies inside places. Example with places {2,5,7}:
        /// picks [2,5] give true, [2,4] give false, and [2,5,7] give false.
        /// </summary>
        public override bool TimeIsOver
            => _answerModel == null || _answerModel.Indexes == null || _answerModel.Indexes.Count == 0
            || QuestionModel.places.Length != _answerModel.Indexes.Count && RightAnswered();

        public override void Set(Answer answer, Question questionModel)
        {
            _answer = answer;

            _answerModel = string.IsNullOrEmpty(answer.serializedAnswer) ? null : _jsonService.Deserialize<CardGame.AnswersIndexModel>(answer.serializedAnswer);

            _questionModel = questionModel;

            SetValues();
        }

        void SetValues()
        {
            Grid.constraintCount = QuestionModel.x;

            CardSize cardSize = new CardSize();
            var sizes = cardSize.GetSize(201, 252, QuestionModel.x, QuestionModel.y, Grid.spacing.x, Grid.spacing.y, Page);
            Grid.cellSize = new Vector2(sizes[CardSize.keyWidth], sizes[CardSize.keyHeight]);

            TimerView.Instance.TimeIsOver = TimeIsOver;

            for (int i = 0; i < (QuestionModel.x * QuestionModel.y); i++)
            {
                CardMemoryMatrixView card = Instantiate(CardObject, CardsParent);

                // Cells not in places never get an Id, so their Picture keeps the prefab sprite.
                foreach (int point in QuestionModel.places)
                {
                    if (i == point)
                    {
                        card.Id = QuestionModel.picture;
                        break;
                    }
                }

                // Unpicked cells are never coloured and keep the prefab foreground.
                if (_answerModel != null && _answerModel.Indexes != null && _answerModel.Indexes.Any(x => x == i))
                {
                    card.IsSelected = QuestionModel.places.Any(x => x == i);
                }
            }
        }

        /// <summary>
        /// Each duplicate pick passes the check on its own, and an empty Indexes list returns true.
        /// </summary>
        bool RightAnswered()
        {
            foreach (int point in _answerModel.Indexes)
            {
                if (!QuestionModel.places.Any(answer => answer == point))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
