/*
 * Redraws a memory-wheel question from a stored answer. Set decodes serializedAnswer into
 * CardGame.AnswerIdModel, whose Ids are the picked picture ids. SetValues reports TimeIsOver to
 * TimerView and lays every picture of totalPictures on a circle. Pictures that are in
 * totalPictures but not in primaryPictures form Answers, and each item's state depends on whether
 * it was picked and whether it is in Answers.
 */
using Sysavan.Core.Json;
using Sysavan.Domain.Games.Questions;
using Sysavan.MiniGames.CardGames;
using Sysavan.MiniGames.CardGames.MemoryWheel;
using Sysavan.Presentation.HomePage.Home.Questions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.MiniGames.View
{
    public class MemoryWheelItemView : MonoBehaviour
    {
        public Image Picture;
        public Image Forground;
        public Sprite Correct;
        public Sprite Wrong;
        public Sprite Missing;

        int _pictureId;
        public int PictureId
        {
            get => _pictureId;
            private set
            {
                _pictureId = value;
                Picture.sprite = CardPicture.SpritePicture(_pictureId);
            }
        }

        /// <summary>
        /// Correct and Wrong each get their own sprite, and every other state gets Missing. The
        /// foreground is hidden for Active and Deactive.
        /// </summary>
        public void SetValues(int pictureId, Vector2 endPosition, MemoryWheelButtonState state)
        {
            PictureId = pictureId;
            Forground.sprite = state == MemoryWheelButtonState.Correct ? Correct : state == MemoryWheelButtonState.Wrong ? Wrong : Missing;
            Forground.gameObject.SetActive(state != MemoryWheelButtonState.Active && state != MemoryWheelButtonState.Deactive);
        }

        public void SetPosition(Vector2 position) => ((RectTransform)transform).anchoredPosition = position;

        public void SetActive(bool active) => gameObject.SetActive(active);
    }

    public class MemoryWheelView : GameView
    {
        public MemoryWheelItemView ItemView;
        public List<MemoryWheelItemView> ItemsView;

        public Transform Contents;

        Question _questionModel;

        Answer _answer;

        CardGame.AnswerIdModel _answerModel;

        List<int> _answers;

        public MemoryWheelQuestion QuestionModel => (MemoryWheelQuestion)_questionModel;

        /// <summary>
        /// Computed lazily and recomputed while the list is null or empty; Except also drops
        /// duplicate ids. Example: total [1,2,3,4,5] and primary [1,2] give [3,4,5].
        /// </summary>
        public List<int> Answers { get => _answers == null || _answers.Count == 0 ? _answers = QuestionModel.totalPictures.Except(QuestionModel.primaryPictures).ToList() : _answers; }

        /// <summary>
        /// Example with Answers [3,4,5]: Ids [3,4] give true (no wrong pick, and 2 &lt; 3); [3,6]
        /// give false; [3,4,5] give false; no Ids give true.
        /// </summary>
        public override bool TimeIsOver
            => _answerModel == null || _answerModel.Ids == null || _answerModel.Ids.Count == 0
            || FalseUserAnswers().Count == 0 && RightUserAnswers().Count < Answers.Count;

        List<int> FalseUserAnswers() => _answerModel.Ids.Where(x => !IsCorrectAnswer(x)).ToList();

        List<int> RightUserAnswers() => _answerModel.Ids.Where(x => IsCorrectAnswer(x)).ToList();

        public override void Set(Answer answer, Question questionModel)
        {
            _answer = answer;

            _answerModel = string.IsNullOrEmpty(answer.serializedAnswer) ? null : _jsonService.Deserialize<CardGame.AnswerIdModel>(answer.serializedAnswer);

            _questionModel = questionModel;

            SetValues();
        }

        void SetValues()
        {
            TimerView.Instance.TimeIsOver = TimeIsOver;

            SpawnItems(QuestionModel.totalPictures);
        }

        /// <summary>
        /// Reuses ItemsView entries by position and instantiates only when the list is too short.
        /// Pooled items past pictures.Count are left as they were.
        /// </summary>
        void SpawnItems(List<int> pictures)
        {
            var i = 0;

            foreach (int item in pictures)
            {
                if (i >= ItemsView.Count)
                {
                    ItemsView.Add(Instantiate(ItemView, Vector3.zero, ItemView.transform.rotation, Contents));
                }

                var itemView = ItemsView[i];
                itemView.SetValues(item, EndPosition(pictures.Count, i), ButtonState(item));
                itemView.SetPosition(EndPosition(pictures.Count, i));
                itemView.SetActive(true);
                i += 1;
            }
        }

        /// <summary>
        /// Picked and in Answers gives Correct; picked and not in Answers gives Wrong; an unpicked
        /// answer gives Missing; anything else gives Active.
        /// </summary>
        MemoryWheelButtonState ButtonState(int pictureId)
        {
            if (_answerModel != null && _answerModel.Ids != null && _answerModel.Ids.Any(x => x == pictureId))
            {
                if (IsCorrectAnswer(pictureId)) return MemoryWheelButtonState.Correct;
                return MemoryWheelButtonState.Wrong;
            }
            else
            {
                if (IsCorrectAnswer(pictureId)) return MemoryWheelButtonState.Missing;
                return MemoryWheelButtonState.Active;
            }
        }

        bool IsCorrectAnswer(int pictureId) => Answers.Any(x => x == pictureId);

        /// <summary>
        /// Spreads count items evenly by rotating (0, 220) about z. Example: count 4 and index 1
        /// give 90 degrees, which yields (-220, 0). It is only called inside the loop over
        /// pictures, so count is at least 1.
        /// </summary>
        Vector2 EndPosition(int count, int index)
        {
            var radius = 220;

            var divideNumber = 360.0f / count;
            var offsetNumber = 0.0f;
            return Quaternion.Euler(0f, 0f, (divideNumber * index) + offsetNumber) * new Vector3(0, radius);
        }
    }
}
