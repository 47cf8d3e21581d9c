/*
 * Redraws a card question from its stored answer. Set decodes answer.serializedAnswer into
 * CardGame.AnswerModel, or null when the string is empty, and keeps the question. SetValues then
 * sizes the grid from the question's x and y, pushes TimeIsOver to the shared TimerView, and
 * spawns one CardDissimilarView per entry of placesPictures. Each card loads its picture through
 * CardPicture and swaps its foreground sprite to mark the answer picture and the player's wrong
 * pick.
 */
using Sysavan.Core.Json;
using Sysavan.Domain.Games.Questions;
using Sysavan.MiniGames.CardGames;
using Sysavan.Presentation.HomePage.Home.Questions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.MiniGames.View
{
    public class CardDissimilarView : MonoBehaviour
    {
        public Image Forground;
        public Image Picture;
        public Sprite True;
        public Sprite False;

        int _id;

        bool _isAnswer;

        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                Picture.sprite = CardPicture.SpritePicture(_id);
            }
        }

        /// <summary>
        /// Only explicit writes change the foreground, so a card that is never assigned keeps the
        /// prefab's sprite.
        /// </summary>
        public bool IsAnswer
        {
            get => _isAnswer;
            set
            {
                _isAnswer = value;
                Forground.sprite = value ? True : False;
            }
        }
    }

    public class DissimilarView : GameView
    {
        public Transform CardsParent;

        public GridLayoutGroup Grid;

        public GameObject Page;

        public CardDissimilarView CardObject;

        Question _questionModel;

        public CardGame.AnswerModel _answerModel;

        /// <summary>
        /// The cast throws InvalidCastException if Set received another Question subtype.
        /// </summary>
        public DissimilarQuestion QuestionModel => (DissimilarQuestion)_questionModel;

        /// <summary>
        /// True when the saved answer string was null or empty, so no pick was decoded.
        /// </summary>
        public override bool TimeIsOver => _answerModel == null;

        public override void Set(Answer answer, Question questionModel)
        {
            _answerModel = string.IsNullOrEmpty(answer.serializedAnswer) ? null
                : _jsonService.Deserialize<CardGame.AnswerModel>(answer.serializedAnswer);

            _questionModel = questionModel;

            SetValues();
        }

        void SetValues()
        {
            Grid.constraintCount = QuestionModel.x;

            CardSize cardSize = new CardSize();
            var sizes = cardSize.GetSize(201, 230, QuestionModel.x, QuestionModel.y, Grid.spacing.x, Grid.spacing.y, Page);
            Grid.cellSize = new Vector2(sizes[CardSize.keyWidth], sizes[CardSize.keyHeight]);

            TimerView.Instance.TimeIsOver = TimeIsOver;

            for (int i = 0; i < QuestionModel.placesPictures.Length; i++)
            {
                CardDissimilarView card = Instantiate(CardObject, CardsParent);
                card.Id = QuestionModel.placesPictures[i];

                // Example: placesPictures [3,7,3], answer 7, saved Index 2. Card 1 gets True, card
                // 2 gets False, and card 0 keeps the prefab foreground. A pick on the answer
                // itself only gets the True marking.
                if (QuestionModel.placesPictures[i] == QuestionModel.answer)
                {
                    card.IsAnswer = true;
                }

                if (i == _answerModel?.Index && QuestionModel.placesPictures[i] != QuestionModel.answer)
                {
                    card.IsAnswer = false;
                }
            }
        }
    }
}
