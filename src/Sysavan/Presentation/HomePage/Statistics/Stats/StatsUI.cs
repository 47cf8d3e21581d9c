/*
 * Shows the current player's statistics: identity, win, loss and draw counts with their total,
 * donations, star count, group and one stat card per category, sorted into four subject sections.
 * ShowCurrentUserProfile hides the panel, destroys the cards from the last load and requests stats
 * for the logged-in account. On success UpdateUI shows the panel, sets counter properties that
 * also refresh their labels, and adds one card per detail under its subject's parent. Failures
 * prompt retry or quit, and a coroutine repositions the content once layout settles.
 */
using Sysavan.Services;
using UnityEngine;
using System.Collections.Generic;
using Sysavan.Domain.Enums;
using UnityEngine.UI;
using Sysavan.Stats;
using Zenject;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.ServiceRunners;
using TMPro;
using Sysavan.Services.Models.Users;
using Sysavan.Services.Infrastructure;
using Sysavan.Presentation.GroupViews;

namespace Sysavan.Presentation.HomePage.Statistics.Stats
{
    public class StatsUI : MonoBehaviour
    {
        /// <summary>
        /// The four sections that GetSubject and GetParent sort categories into.
        /// </summary>
        public enum Subject
        {
            Information,
            Memory,
            Focus,
            Guess
        }

        /// <summary>
        /// Zenject calls this method at injection and stores the services.
        /// </summary>
        [Inject]
        public void InjectServices(IUsersService userService, IApplicationService applicationService, IAccountService accountService, DiContainer diContainer, ServiceRunner serviceRunner)
        {
            _userService = userService;
            _applicationService = applicationService;
            _accountService = accountService;
            _diContainer = diContainer;
            _serviceRunner = serviceRunner;
        }

        /// <summary>
        /// Cards created by UpdateUI are tracked here so that the next load can destroy them.
        /// </summary>
        private readonly List<CategoryInformation> categories = new List<CategoryInformation>();

        /// <summary>
        /// Prefab instantiated once per category detail.
        /// </summary>
        public CategoryInformation CategoryInformation;



        public TextMeshProUGUI DrawsText;

        public ScrollRect ScrollRect;

        public RectTransform Content;

        public Transform FocusParent;

        public Transform GuessParent;

        public Transform InformationParent;

        public Transform MemoryParent;

        public GameObject FocusObject;

        public GameObject GuessObject;

        public GameObject InformationObject;

        public GameObject MemoryObject;

        public GameObject UnderLine;
        /// <summary>
        /// Each counter property stores its value and rewrites its label, so the label reference
        /// must be assigned before it is set.
        /// </summary>
        public int Draws
        {
            get { return _draws; }
            set
            {
                _draws = value;
                DrawsText.text = value.ToString();
            }
        }
        public TextMeshProUGUI LossesText;

        public TextMeshProUGUI NumberOfAllGamesText;

        public TextMeshProUGUI UserIdText;

        public TextMeshProUGUI DonateText;
        public TextMeshProUGUI GroupGameStarCountText;

        public UserInfoView userInfoView;
        public GroupInfoView GroupInfoView;

        public int Losses
        {
            get { return _losses; }
            set
            {
                _losses = value;
                LossesText.text = value.ToString();
            }
        }

        public int NumberOfAllGames
        {
            get { return _numberOfAllGames; }
            set
            {
                _numberOfAllGames = value;
                NumberOfAllGamesText.text = value.ToString();
            }
        }

        public int GroupGameStarCount
        {
            get { return _groupGameStarCount; }
            set
            {
                _groupGameStarCount = value;
                GroupGameStarCountText.text = value.ToString();
            }
        }

        public long UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                UserIdText.text = value.ToString();
            }
        }
        public int Wins
        {
            get { return _wins; }
            set
            {
                _wins = value;
                WinsText.text = value.ToString();
            }
        }

        public int Donate
        {
            get => _donate;
            set
            {
                _donate = value;
                DonateText.text = value.ToString();
            }
        }

        public TextMeshProUGUI WinsText;

        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private DiContainer _diContainer;
        private ServiceRunner _serviceRunner;
        private IUsersService _userService;
        private int _draws;
        private int _losses;
        private int _numberOfAllGames;
        private long _userId;
        private int _wins;
        private int _donate;
        private int _groupGameStarCount;

        public void ShowCurrentUserProfile()
        {
            // The panel stays hidden until UpdateUI runs on a successful response, and clearing
            // first keeps cards from piling up across loads.
            gameObject.SetActive(false);
            ClearCategories();
            GetUserStats(_accountService.userId);
        }

        public void UpdateUI(UserStatsServiceOutput output)
        {
            gameObject.SetActive(true);
            // The fourth argument is always 0 here.
            userInfoView.Set(output.id, output.displayName, output.avatarPartIds, 0, output.level, output.score);
            UserId = output.id;
            Losses = output.losses;
            Draws = output.draws;
            Wins = output.wins;
            Donate = output.donate;
            // The total is the sum of the values just set. For example, 7 wins, 2 draws and 3
            // losses give 12.
            NumberOfAllGames = Wins + Draws + Losses;
            GroupGameStarCount = output.groupGameStarCount;
            // A group shows its info view and hides the underline; with no group the reverse
            // applies. The trailing arguments are fixed at 0, 0 and -1.
            if (output.group != null)
            {
                GroupInfoView.gameObject.SetActive(true);
                UnderLine.SetActive(false);
                GroupInfoView.Set(output.group.title, output.group.badge, 0, 0, -1);
            }
            else
            {
                GroupInfoView.gameObject.SetActive(false);
                UnderLine.SetActive(true);
            }
            // The section objects are only ever switched on in this class, so a section enabled by
            // an earlier load stays visible.
            foreach (var statsModel in output.details)
            {
                // GetParent runs first and throws for any category it does not map. Instantiating
                // through the container runs the card's injection.
                var categoryInformation = _diContainer.InstantiatePrefab(CategoryInformation, GetParent(statsModel.category)).GetComponent<CategoryInformation>();
                categories.Add(categoryInformation);
                categoryInformation.SetStats(statsModel);
                switch (GetSubject(statsModel.category))
                {
                    case Subject.Information:
                        InformationObject.SetActive(true);
                        break;
                    case Subject.Memory:
                        MemoryObject.SetActive(true);
                        break;
                    case Subject.Focus:
                        FocusObject.SetActive(true);
                        break;
                    case Subject.Guess:
                        GuessObject.SetActive(true);
                        break;
                    default:
                        continue;
                }
            }

            StartCoroutine(Snap());
        }

        /// <summary>
        /// Destroy removes the objects at the end of the frame, while the list is emptied at once
        /// so the next UpdateUI starts fresh.
        /// </summary>
        private void ClearCategories()
        {
            foreach (var category in categories)
            {
                Destroy(category.gameObject);
            }
            categories.Clear();
        }

        /// <summary>
        /// Uses the same flow as the history request. A retry after an unreachable internet repeats
        /// it with the same userId, and any other failure restarts the application.
        /// </summary>
        private void GetUserStats(long userId)
        {
            ServiceResponse<UserStatsServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_userService.GetUserStats(userId, response => serviceResponse = response), false, AsyncTaskPriority.High).onFinish = delegate
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }
                if (serviceResponse.isSucceeded)
                {
                    UpdateUI(serviceResponse.output);
                    return true;
                }
                MessageBoxResult messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                messageBoxResult.onRetry = delegate
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        GetUserStats(userId);
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                // Quitting calls the application service's Quit method directly.
                messageBoxResult.onQuit = _applicationService.Quit;
                return true;
            };
        }

        /// <summary>
        /// Waits for the end of the frame and forces a canvas update. It then sets the content's
        /// vertical anchored position to the content's horizontal offset from the world origin, in
        /// scroll rect space, minus 400, keeping its x.
        /// </summary>
        private System.Collections.IEnumerator Snap()
        {
            yield return new WaitForEndOfFrame();
            Canvas.ForceUpdateCanvases();
            var i = ((Vector2)ScrollRect.transform.InverseTransformPoint(Content.position) - (Vector2)ScrollRect.transform.InverseTransformPoint(new Vector3(0,0,0))).x - 400;
            Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, i);
        }

        /// <summary>
        /// Maps 17 categories to Information, 3 to Memory, 4 to Focus and 2 to Guess. For example,
        /// MemoryWheel gives Memory. Any other value throws ArgumentOutOfRangeException.
        /// </summary>
        private Subject GetSubject(Category category)
        {
            switch (category)
            {
                case Category.TVShow:
                case Category.Tourism:
                case Category.Food:
                case Category.Religion:
                case Category.Geography:
                case Category.History:
                case Category.Technology:
                case Category.Literature:
                case Category.Science:
                case Category.Music:
                case Category.Sport:
                case Category.CultureAndArt:
                case Category.Cinema:
                case Category.Football:
                case Category.BrandAndModel:
                case Category.English:
                case Category.VideoGame:
                    return Subject.Information;
                case Category.MemoryMatrix:
                case Category.MemoryMatch:
                case Category.MemoryWheel:
                    return Subject.Memory;
                case Category.TripleAddends:
                case Category.Dissimilar:
                case Category.Maximum:
                case Category.Symmetry:
                    return Subject.Focus;
                case Category.WordTable:
                case Category.MakeWord:
                    return Subject.Guess;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(category));
            }
        }
        /// <summary>
        /// Mirrors the grouping in GetSubject. A new category must be added to both switches, or
        /// its card lands in one section while another is switched on.
        /// </summary>
        private Transform GetParent(Category category)
        {
            switch (category)
            {
                case Category.TVShow:
                case Category.Tourism:
                case Category.Food:
                case Category.Religion:
                case Category.Geography:
                case Category.History:
                case Category.Technology:
                case Category.Literature:
                case Category.Science:
                case Category.Music:
                case Category.Sport:
                case Category.CultureAndArt:
                case Category.Cinema:
                case Category.Football:
                case Category.BrandAndModel:
                case Category.English:
                case Category.VideoGame:
                    return InformationParent;
                case Category.MemoryMatrix:
                case Category.MemoryMatch:
                case Category.MemoryWheel:
                    return MemoryParent;
                case Category.TripleAddends:
                case Category.Dissimilar:
                case Category.Maximum:
                case Category.Symmetry:
                    return FocusParent;
                case Category.WordTable:
                case Category.MakeWord:
                    return GuessParent;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(category));
            }
        }
    }
}
