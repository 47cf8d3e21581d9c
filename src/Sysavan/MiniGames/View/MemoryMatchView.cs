/*
 * Redraws a pair-matching card board from a stored answer. Set decodes serializedAnswer into
 * CardGame.AnswersIdModel, whose Ids hold chosen picture ids and whose WrongIdexes hold card
 * positions. SetValues then lays out the grid, publishes TimeIsOver to TimerView, creates one card
 * per placesPictures entry and colours the cards by what was picked. Cards with the same picture
 * id are coloured together, while wrong picks are cleared by their board position through Index.
 */
using Sysavan.Core.Json;
using Sysavan.Domain.Games.Questions;
using Sysavan.MiniGames.CardGames;
using Sysavan.Presentation.HomePage.Home.Questions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.MiniGames.View
{
    public class CardMemoryMatchView : MonoBehaviour
    {
        public Image Forground;
        public Image Picture;
        public Color True;
        public Color False;

        int _id;

        bool _isSelected;

        /// <summary>
        /// Position in placesPictures. It is used to match WrongIdexes entries, because two cards
        /// can share an Id.
        /// </summary>
        public int Index { get; set; }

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

    public class MemoryMatchView : GameView
    {
        public Transform CardsParent;

        public GridLayoutGroup Grid;

        public GameObject Page;

        public CardMemoryMatchView CardObject;

        Question _questionModel;

        bool _isWon;

        Answer _answer;

        /// <summary>
        /// Filled by SetValues in board order. Each Set call appends one card per picture, and
        /// nothing in this class clears the list.
        /// </summary>
        public List<CardMemoryMatchView> cards = new List<CardMemoryMatchView>();

        CardGame.AnswersIdModel _answerModel;

        public MemoryMatchQuestion QuestionModel => (MemoryMatchQuestion)_questionModel;

        public override bool TimeIsOver
        {
            get
            {
                // The guard passes only when at least one of Ids and WrongIdexes is non-empty;
                // otherwise the result is true. Inside, the result is false if the answer was
                // marked right, if the Ids count equals half the pictures, or if WrongIdexes is
                // null or holds two or more entries. Example: 8 pictures, Ids count 2, one wrong
                // index, not marked right gives true.
                if (_answerModel != null
                    && (_answerModel.Ids != null || _answerModel.WrongIdexes != null)
                    && ((_answerModel.Ids?.Count ?? 0) != 0 || (_answerModel.WrongIdexes?.Count ?? 0) != 0)
                    && ((_answerModel.Ids?.Count ?? 0) != 0 || _answerModel.WrongIdexes != null)
                    && (_answerModel.Ids != null || _answerModel.WrongIdexes.Count != 0))
                {
                    return !_answer.rightAnswered
                        && QuestionModel.placesPictures.Length / 2 != (_answerModel.Ids?.Count ?? 0)
                        && RightAnswered();
                }
                return true;
            }
        }

        /// <summary>
        /// True only for a non-null WrongIdexes with zero or one entry.
        /// </summary>
        bool RightAnswered()
        {
            if (_answerModel.WrongIdexes != null && _answerModel.WrongIdexes.Count < 2)
            {
                return true;
            }
            return false;
        }

        public override void Set(Answer answer, Question questionModel)
        {
            _answer = answer;

            _answerModel = string.IsNullOrEmpty(answer.serializedAnswer) ? null : _jsonService.Deserialize<CardGame.AnswersIdModel>(answer.serializedAnswer);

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

            var i = 0;
            foreach (var place in QuestionModel.placesPictures)
            {

                cards.Add(Instantiate(CardObject, CardsParent));
                cards.Last().Id = place;
                cards.Last().Index = i;
                i += 1;

            }

            // With no Ids, nothing is coloured and every card keeps the prefab colour, even if
            // WrongIdexes has entries.
            if (_answerModel == null || _answerModel.Ids == null) return;

            // A right answer colours every card True, whatever Ids holds.
            if (_answer.rightAnswered)
            {
                foreach (var card in cards)
                {
                    card.IsSelected = true;
                }
                return;
            }

            foreach (var picId in _answerModel.Ids)
            {
                foreach (var card in cards)
                {
                    if (card.Id == picId)
                    {
                        card.IsSelected = true;
                    }
                }
            }

            if (_answerModel.WrongIdexes == null)
            {
                if (_answerModel.Ids.Count > 0)
                {
                    // Removes the last id from the decoded model itself, so a later TimeIsOver
                    // read sees one fewer id. TimerView already received its value above.
                    _answerModel.Ids.RemoveAt(_answerModel.Ids.Count - 1);
                }

                foreach (var answer in _answerModel.Ids)
                {
                    foreach (var card in cards)
                    {
                        if (card.Id == answer)
                        {
                            card.IsSelected = true;
                        }
                    }
                }
            }
            else
            {
                // Runs after the Ids pass, so a wrong position turns False even when its picture
                // id was also picked.
                foreach (var point in _answerModel.WrongIdexes)
                {
                    foreach (var card in cards)
                    {
                        if (card.Index == point)
                        {
                            card.IsSelected = false;
                        }
                    }
                }
            }
        }
    }
}
