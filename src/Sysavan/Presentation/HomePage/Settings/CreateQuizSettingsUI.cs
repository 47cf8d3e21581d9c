/*
 * Drives a quiz page with three panels: a menu, a creator where the player picks an allowed
 * category and submits a four-choice question, and a viewer that lists the player's submitted
 * quizzes with their verification state. Navigation runs through three setter properties,
 * activePage, activeCreatorPage and activeViewerPageType. Each setter toggles panels, loads data
 * when a panel is entered, and returns early when the value is unchanged. Network calls go through
 * the injected ServiceRunner: a callback only stores the response, and the task's onFinish handles
 * it. CloseQuery walks back one level per call, and InjectServices must have run before the
 * creator or viewer is entered.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Content;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class CreateQuizSettingsUI : Page
    {
        /// <summary>
        /// Text colors for the verification status label in OpenQuizDetail, one for each handled
        /// VerificationState.
        /// </summary>
        public Color PendingColor, AcceptedColor, RejectedColor;
        public Transform menuPanel;

        #region ---- Creator ----

        private CreatorPageType _activeCreatorPage;
        private PageType _activePage;
        private IApplicationService _applicationService;
        private CategoryDescriptor _categoryDescriptor;
        private IContentService _contentService;
        /// <summary>
        /// Category picked in the category list, which is sent with the next submitted question.
        /// </summary>
        private Category _selectedCategory;
        private ServiceRunner _serviceRunner;
        private IStartupService _startupService;

        [Header("Creator Category ListView")]
        public CategoryItemView categoryItemViewPrefab;

        public Transform categoryListViewContainer;
        public GameObject categoryListViewPanel;
        public GameObject creatorZeroResultFoundGameObject;
        /// <summary>
        /// Built the first time the category list is shown, then kept for the life of the page.
        /// </summary>
        private ListView<CategoryDescriptor.Detail, CategoryItemView> _categoryListView;

        [Header("Creator Quiz Definition")]
        public TMP_InputField choice1InputField;

        public TMP_InputField choice2InputField;
        public TMP_InputField choice3InputField;
        public TMP_InputField choice4InputField;
        public Button createMenuButton;
        public Transform creatorPanel;
        public TMP_InputField questionInputField;
        public Transform quizDefinitionPanel;
        public Button submitQuestionButton;

        #endregion ---- Creator ----

        #region ---- Viewer ----

        [Header("Viewer")]
        public Transform viewerPanel;

        public GameObject viewerZeroResultFoundGameObject;
        public Button viewMenuButton;

        [Header("Viewer Quiz ListView")]
        public QuizItemView quizItemViewPrefab;

        public Transform quizListViewContainer;
        public GameObject quizListViewPanel;
        private ViewerPageType _activeViewerPageType;
        /// <summary>
        /// Rebuilt on every successful fetch of the quiz list.
        /// </summary>
        private ListView<InformativeGameServiceOutput, QuizItemView> _quizListView;

        [Header("Viewer QuizDetail")]
        public TextMeshProUGUI questionText;

        public Transform quizDetailPanel;
        public TextMeshProUGUI rejectedReasonText;
        public Image verificationStatusBackgroundImage;
        /// <summary>
        /// These sprite arrays and verificationStatusTitles are indexed by the integer value of
        /// VerificationState, so each needs an entry for every state, in enum order.
        /// </summary>
        public Sprite[] verificationStatusBackgroundSprites;
        public Image verificationStatusIconImage;
        public Sprite[] verificationStatusIconSprites;
        public TextMeshProUGUI verificationStatusText;
        public string[] verificationStatusTitles;

        #endregion ---- Viewer ----

        #region ---- Page ----

        /// <summary>
        /// Panels are shown by equality with the new value, so a value such as None hides both the
        /// category list and the form.
        /// </summary>
        public CreatorPageType activeCreatorPage
        {
            get => _activeCreatorPage;
            set
            {
                if (value == _activeCreatorPage)
                    return;
                _activeCreatorPage = value;

                categoryListViewPanel.gameObject.SetActive(value == CreatorPageType.CategoryList);
                quizDefinitionPanel.gameObject.SetActive(value == CreatorPageType.QuizDefinition);

                switch (value)
                {
                    case CreatorPageType.CategoryList:

                        // The list view is created only on the first visit, so the allowed
                        // categories are read from the startup data once and later visits show the
                        // same items.
                        if (_categoryListView == null)
                        {
                            _categoryListView = new ListView<CategoryDescriptor.Detail, CategoryItemView>(
                                items: GetAllowedCategories(),
                                renderItem: (item, view) =>
                                {
                                    // A view passed in is reused; otherwise a new item view is
                                    // instantiated under the container.
                                    view = view ?? Instantiate(categoryItemViewPrefab, categoryListViewContainer);
                                    view.Set(item.title, item.icon);
                                    return view;
                                },
                                disposeItem: (item, view) => { Destroy(view.gameObject); },
                                onPress: item =>
                                {
                                    _selectedCategory = item.category;
                                    // Assigning here re-enters this setter with QuizDefinition,
                                    // which clears the form fields before the player types.
                                    activeCreatorPage = CreatorPageType.QuizDefinition;

                                    AudioPlayer.instance.Play("AudioClick");
                                });

                            _categoryListView.Refresh();
                            // Shows the empty-state object when no category is allowed for
                            // submission.
                            creatorZeroResultFoundGameObject.SetActive(_categoryListView.items.Count == 0);
                        }

                        break;

                    case CreatorPageType.QuizDefinition:
                        // Entering the form always starts from blank fields, so leaving and
                        // re-entering discards unsubmitted text.
                        questionInputField.text = "";
                        choice1InputField.text = "";
                        choice2InputField.text = "";
                        choice3InputField.text = "";
                        choice4InputField.text = "";
                        break;
                }
            }
        }

        /// <summary>
        /// Entering Creator opens the category list, and entering Viewer opens the quiz list, which
        /// triggers a fetch.
        /// </summary>
        public PageType activePage
        {
            get => _activePage;
            set
            {
                if (value == _activePage)
                    return;
                _activePage = value;

                menuPanel.gameObject.SetActive(value == PageType.Menu);
                creatorPanel.gameObject.SetActive(value == PageType.Creator);
                viewerPanel.gameObject.SetActive(value == PageType.Viewer);

                switch (value)
                {
                    case PageType.Creator:
                        activeCreatorPage = CreatorPageType.CategoryList;
                        break;

                    case PageType.Viewer:
                        // The viewer setter ignores unchanged values, so leaving the viewer resets
                        // it to None and this line is always a real change that fetches again.
                        activeViewerPageType = ViewerPageType.QuizList;
                        break;
                }
            }
        }

        /// <summary>
        /// Only a change to QuizList calls FetchQuizList, so stepping back from the detail panel to
        /// the list also refetches.
        /// </summary>
        public ViewerPageType activeViewerPageType
        {
            get => _activeViewerPageType;
            set
            {
                if (value == _activeViewerPageType)
                    return;
                _activeViewerPageType = value;

                quizListViewPanel.gameObject.SetActive(value == ViewerPageType.QuizList);
                quizDetailPanel.gameObject.SetActive(value == ViewerPageType.QuizDetail);

                if (value != ViewerPageType.QuizList)
                    return;
                FetchQuizList();
            }
        }
        #endregion ---- Page ---
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IContentService contentService,
            IStartupService startupService, CategoryDescriptor categoryDescriptor,
            IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _contentService = contentService;
            _startupService = startupService;
            _categoryDescriptor = categoryDescriptor;
            _applicationService = applicationService;
        }

        private void CreateButton_OnClick()
        {
            activePage = PageType.Creator;
            AudioPlayer.instance.Play("AudioClick");
        }


        private void FetchQuizList()
        {
            ServiceResponse<InformativeGameServiceOutput[]> serviceResponse = null;

            var task = _serviceRunner.Run(_contentService.GetInformativeGames(
                response => { serviceResponse = response; }));
            task.onFinish = () =>
            {
                // A response that was already handled elsewhere needs no further action here.
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    // The empty-state object is shown when the service returned zero quizzes.
                    viewerZeroResultFoundGameObject.SetActive(serviceResponse.output.Length == 0);

                    if (_quizListView != null)
                    {
                        _quizListView.Clear();
                    }

                    _quizListView = new ListView<InformativeGameServiceOutput, QuizItemView>(serviceResponse.output,
                        renderItem: (item, view) =>
                        {
                            view = view ?? Instantiate(quizItemViewPrefab, quizListViewContainer);
                            // The title and icon come from the quiz's category entry in the
                            // descriptor, and the state is passed straight to the view.
                            var categoryDetail = _categoryDescriptor.Get(item.category);
                            view.Set(categoryDetail.title, categoryDetail.icon, item.state);
                            return view;
                        },
                        disposeItem: (item, view) => { Destroy(view.gameObject); },
                        onPress: item =>
                        {
                            OpenQuizDetail(item);
                            activeViewerPageType = ViewerPageType.QuizDetail;

                            AudioPlayer.instance.Play("AudioClick");
                        });

                    _quizListView.Refresh();
                    return true;
                }

                // On failure the viewer is reset to None and the page returns to the menu, so the
                // next visit fetches again; Retry on the prompt calls this method once more.
                activeViewerPageType = ViewerPageType.None;
                activePage = PageType.Menu;
                var messageBox = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);
                messageBox.onRetry = FetchQuizList;

                return true;
            };
        }

        /// <summary>
        /// Keeps descriptor details in descriptor order whose entry equals that of any category in
        /// allowedSubmitQuestions. For example, with details for X, Y and Z and allowed [Z, X], the
        /// result is X then Z.
        /// </summary>
        private CategoryDescriptor.Detail[] GetAllowedCategories()
        {
            var allowedCategory = _categoryDescriptor.details.Where(categoryDetail => 
                _startupService.gameData.allowedSubmitQuestions.Any(category=> _categoryDescriptor.Get(category).Equals(categoryDetail))).ToArray();
            return allowedCategory;
        }
        private void OpenQuizDetail(InformativeGameServiceOutput quiz)
        {
            // Builds the text as the question followed by four numbered lines, e.g. "Q\n1. a\n2.
            // b\n3. c\n4. d", then strips surrogate pairs from the whole string.
            questionText.text =
                (quiz.question + "\n1. " + quiz.choiceA + "\n2. " + quiz.choiceB + "\n3. " + quiz.choiceC + "\n4. " +
                 quiz.choiceD).StripSurrogatePairs();

            verificationStatusBackgroundImage.sprite = verificationStatusBackgroundSprites[(int) quiz.state];
            verificationStatusText.text = verificationStatusTitles[(int) quiz.state];
            // A state other than these three leaves the previous text color in place.
            switch (quiz.state)
            {
                case VerificationState.Pending:
                    verificationStatusText.color = PendingColor;
                    break;
                case VerificationState.Accepted:
                    verificationStatusText.color = AcceptedColor;
                    break;
                case VerificationState.Rejected:
                    verificationStatusText.color = RejectedColor;
                    break;
            }

            verificationStatusIconImage.sprite = verificationStatusIconSprites[(int) quiz.state];

            // The rejection reason label is shown only when the quiz carries a non-empty reason.
            if (string.IsNullOrEmpty(quiz.rejectReason))
            {
                rejectedReasonText.gameObject.SetActive(false);
            }
            else
            {
                rejectedReasonText.gameObject.SetActive(true);
                rejectedReasonText.text = quiz.rejectReason;
            }
        }

        private void Start()
        {
            createMenuButton.onClick.AddListener(CreateButton_OnClick);
            viewMenuButton.onClick.AddListener(ViewButton_OnClick);
            submitQuestionButton.onClick.AddListener(() =>
            {
                SubmitQuestionButton_OnClick();
                AudioPlayer.instance.Play("AudioClick");
            });

            // _activePage starts as None, so this first assignment always passes the
            // unchanged-value check and shows the menu.
            activePage = PageType.Menu;
        }

        /// <summary>
        /// Runs every frame: ForceFix on the field's RTL text component is on while the question
        /// holds any character in U+0600–U+06FF (the Arabic script block) and off otherwise. An
        /// empty field leaves the setting as it was.
        /// </summary>
        private void Update()
        {
            if (string.IsNullOrEmpty(questionInputField.text))
                return;

            // Each character is tested on its own, so one matching character in mixed text is
            // enough.
            var containRTL =
                questionInputField.text.Any(c => Regex.IsMatch(c.ToString(), @"^[\u0600-\u06FF]+$"));
            if (containRTL)
                (questionInputField.textComponent as RTLTMPro.RTLTextMeshPro).ForceFix = true;
            else (questionInputField.textComponent as RTLTMPro.RTLTextMeshPro).ForceFix = false;
        }

        private void SubmitQuestionButton_OnClick()
        {
            // Surrogate pairs are stripped before the blank check, so a field holding only such
            // characters counts as empty.
            var choice1 = choice1InputField.text.StripSurrogatePairs();
            var choice2 = choice2InputField.text.StripSurrogatePairs();
            var choice3 = choice3InputField.text.StripSurrogatePairs();
            var choice4 = choice4InputField.text.StripSurrogatePairs();
            var question = questionInputField.text.StripSurrogatePairs();

            if (string.IsNullOrWhiteSpace(choice1) ||
                string.IsNullOrWhiteSpace(choice2) ||
                string.IsNullOrWhiteSpace(choice3) ||
                string.IsNullOrWhiteSpace(choice4) ||
                string.IsNullOrWhiteSpace(question))
            {
                // Stops before any request when a field is blank or whitespace, showing a fixed
                // message with no retry.
                _serviceRunner.Prompt("همه فیلدها رو پر کن", RetryMode.NoRetry);
                return;
            }

            ServiceResponse serviceResponse = null;
            // The first choice is always sent as answer A, so the form's first field is the answer
            // key; the insert date comes from ServerTime.now.
            var task = _serviceRunner.Run(
                _contentService.AddInformativeGame(new AddInformativeGameServiceInput
                {
                    category = _selectedCategory,
                    choiceA = choice1,
                    choiceB = choice2,
                    choiceC = choice3,
                    choiceD = choice4,
                    question = question,
                    answerKey = MultipleChoice.A,
                    insertDate = ServerTime.now
                }, response => { serviceResponse = response; }));

            task.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    // After a successful submission the page returns to the menu; re-entering the
                    // creator starts at the category list.
                    activePage = PageType.Menu;
                    return true;
                }

                var messageBox = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                messageBox.onRetry = () =>
                {
                    // Retry resubmits only when the network was unreachable; any other failure
                    // restarts the application.
                    if (serviceResponse.isInternetNotReachable)
                    {
                        SubmitQuestionButton_OnClick();
                        return;
                    }

                    _applicationService.Restart();
                };
                messageBox.onQuit = () => { _applicationService.Quit(); };

                return true;
            };
        }

        private void ViewButton_OnClick()
        {
            activePage = PageType.Viewer;
            AudioPlayer.instance.Play("AudioClick");
        }

        public override void OnOpen(bool initial)
        {
            // On the initial open the page object is activated; any other open closes the page at
            // once.
            if (initial)
                gameObject.SetActive(true);
            else
                Close();
        }

        protected override void CloseQuery()
        {
            // From the form, back goes to the category list, and from quiz detail it goes to the
            // quiz list. Other creator or viewer states return to the menu, and from the menu the
            // base Page close runs.
            switch (activePage)
            {
                case PageType.Menu:
                    base.CloseQuery();
                    break;

                case PageType.Creator:
                    if (activeCreatorPage == CreatorPageType.QuizDefinition)
                        activeCreatorPage = CreatorPageType.CategoryList;
                    else
                        activePage = PageType.Menu;
                    break;

                case PageType.Viewer:
                    if (activeViewerPageType == ViewerPageType.QuizDetail)
                        activeViewerPageType = ViewerPageType.QuizList;
                    else
                    {
                        // Resetting the viewer to None means the next visit is a real change to
                        // QuizList, so the fetch is not skipped.
                        activeViewerPageType = ViewerPageType.None;
                        activePage = PageType.Menu;
                    }

                    break;
            }
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }

        #region ---- Enums ----

        /// <summary>
        /// None is each enum's default, so the first assignment of any real page always counts as a
        /// change.
        /// </summary>
        public enum CreatorPageType
        {
            None,
            CategoryList,
            QuizDefinition
        }

        public enum PageType
        {
            None,
            Menu,
            Creator,
            Viewer
        }

        public enum ViewerPageType
        {
            None,
            QuizList,
            QuizDetail
        }

        #endregion ---- Enums ----
    }
}
