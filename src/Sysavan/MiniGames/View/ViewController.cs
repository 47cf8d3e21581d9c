/*
 * Shows the details of answered mini-game questions over a category background, either a single
 * question or a group that is paged with next and previous buttons. Each shown question gets a
 * fresh GameView, built through the Zenject container from the prefab mapped to its category, and
 * that view is destroyed before the next one is built or when the question UI hides. Group mode
 * keeps the arrays and the current index so paging can rebuild the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.Questions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.MiniGames.View
{
    public class ViewController : MonoBehaviour
    {
        /// <summary>
        /// Serializable so the list can be filled in the Unity inspector. Lookups use First, so a
        /// category with no entry throws, and for duplicate categories the earliest entry wins.
        /// </summary>
        [Serializable]
        public class CategoryDetails
        {
            public Category Category;
            public GameView GameView;
        }

        public Background Background;
        public Image BackgroundImage;
        public List<CategoryDetails> CategoriesDetails;
        public GameObject Lose;
        public Button NextButton;
        public Transform Parent;
        public Button PreviousButton;
        public QuestionUI QuestionUI;
        public GameObject Win;

        private Answer[] _answers;
        private Category _category;
        private DiContainer _diContainer;
        /// <summary>
        /// Holds the live instance created from the category prefab, not the prefab asset.
        /// </summary>
        private GameView _gameViewPrefab;
        public bool IsGroupQuestion { get; private set; }
        private int _index;

        /// <summary>
        /// Number of answers in the current group, used to decide whether a later page exists.
        /// </summary>
        private int _lastPage;
        private Question[] _questionModels;

        [Inject]
        public void InjectServices(DiContainer diContainer)
        {
            _diContainer = diContainer;
        }

        /// <summary>
        /// Destroys the current instance before advancing so only one view sits under Parent; it
        /// relies on the Next button being shown only when another index exists.
        /// </summary>
        public void NextQuestion()
        {
            Destroy(_gameViewPrefab.gameObject);
            _index++;
            ShowDetails(_category, _answers[_index], _questionModels[_index]);
        }

        public void PreviousQuestion()
        {
            Destroy(_gameViewPrefab.gameObject);
            _index--;
            ShowDetails(_category, _answers[_index], _questionModels[_index]);
        }

        public void ShowGameDetails(Category category, Answer answer, Question questionModel)
        {
            IsGroupQuestion = false;
            // Subscribes Select so hiding the question UI tears down this view.
            QuestionUI.onHide += Select;
            var categoryGameView = CategoriesDetails.First(x => x.Category == category).GameView;

            _gameViewPrefab = _diContainer.InstantiatePrefab(categoryGameView, Parent).GetComponent<GameView>();

            BackgroundImage.sprite = Background.Sprite(category);
            _gameViewPrefab.Set(answer, questionModel);
            Win.SetActive(answer.rightAnswered);
            Lose.SetActive(!answer.rightAnswered);
            NextButton.gameObject.SetActive(false);
            PreviousButton.gameObject.SetActive(false);
            Open();
        }

        public void ShowGameDetails(Category category, Answer[] answers, Question[] questionModels)
        {
            IsGroupQuestion = true;

            QuestionUI.onHide += Select;
            BackgroundImage.sprite = Background.Sprite(category);

            _category = category;
            _answers = answers;
            _questionModels = questionModels;

            _lastPage = answers.Length;
            _index = 0;
            // Both arrays are read by the same index, so questionModels needs at least as many
            // items as answers; an empty answers array throws here.
            ShowDetails(category, answers[0], questionModels[0]);
            Open();
        }

        private void Close()
        {
            BackgroundImage.gameObject.SetActive(false);
        }

        private void Open()
        {
            BackgroundImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// The forciblyClosed flag is not read; every hide closes the background, destroys the view
        /// and clears IsPlaying.
        /// </summary>
        private void Select(bool forciblyClosed)
        {
            Close();
            Destroy(_gameViewPrefab.gameObject);
            QuestionUI.IsPlaying = false;
        }

        private void ShowDetails(Category category, Answer answer, Question questionModel)
        {
            var categoryGameView = CategoriesDetails.First(x => x.Category == category).GameView;
            
            _gameViewPrefab = _diContainer.InstantiatePrefab(categoryGameView, Parent).GetComponent<GameView>();
            _gameViewPrefab.Set(answer, questionModel);
            Win.SetActive(answer.rightAnswered);
            Lose.SetActive(!answer.rightAnswered);
            // With 3 answers, _lastPage is 3, so Next shows at index 0 and 1 (both at most 1) and
            // hides at index 2.
            NextButton.gameObject.SetActive(_index <= _lastPage - 2);
            PreviousButton.gameObject.SetActive(_index > 0);
        }
    }
}
