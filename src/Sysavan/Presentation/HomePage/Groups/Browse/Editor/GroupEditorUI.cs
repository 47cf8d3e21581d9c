/*
 * A page form used both to create a new group and to edit the current one. The mode is derived
 * from whether the group service has a current group, and it decides whether the create or the
 * edit button is visible. Properties translate the input fields, dropdowns and steppers to and
 * from the values sent in the service inputs. CreateGroup and EditGroup check some conditions
 * locally, send the request through ServiceRunner, and in onFinish turn the response into prompts
 * or events. The badge button opens GroupBadgeDialogBox, and the picked id is copied into
 * groupBadgeView.
 */
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.GroupViews;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Browse.Editor
{
    public class GroupEditorUI : Page
    {
        public event Action onCreatedGroup;

        public event Action onEditedGroup;

        public event Action onPermissionNotAllowed;

        public event Action onYouAreInAnotherGroup;

        public Button createButton;

        public TMP_InputField descriptionInputField;

        public Button editButton;

        public Button groupBadgeButton;

        public TextMeshProUGUI priceCreateButton;

        public GroupBadgeView groupBadgeView;

        public TMP_Dropdown joinStateDropdown;

        public Stepper minLevelStepper;

        public Stepper minScoreStepper;

        public TMP_Dropdown provinceDropdown;

        public TMP_InputField titleInputField;

        private IAccountService _accountService;
        
        private IApplicationService _applicationService;
        
        private DiContainer _diContainer;
        
        private IStartupService _startupService;

        private IGroupService _groupService;

        private ServiceRunner _serviceRunner;

        /// <summary>
        /// The minimum account level CreateGroup requires before it will send a create request.
        /// </summary>
        private int _minimumLevel = 10;
        public int badgeId { get => groupBadgeView.badgeId; set => groupBadgeView.badgeId = value; }
        /// <summary>
        /// Both reading and writing go through StringUtils.StripSurrogatePairs, so text shown in
        /// the field and text sent to the service pass the same filter; title does the same.
        /// </summary>
        public string description { get => StringUtils.StripSurrogatePairs(descriptionInputField.text); set => descriptionInputField.text = StringUtils.StripSurrogatePairs(value); }

        public bool isEditMode
        {
            get
            {
                // Evaluated on every read rather than stored, so the button visibility follows the
                // group service state at the moment SetDefaultValues or Open runs.
                return _groupService.currentGroup != null;
            }
        }

        public GroupJoiningState joinState
        {
            get
            {
                // The dropdown index is cast straight to the enum, so option order must match the
                // GroupJoiningState values.
                return (GroupJoiningState)joinStateDropdown.value;
            }
            set
            {
                joinStateDropdown.value = (int)value;
            }
        }
        public int minLevel { get => minLevelStepper.intValue; set => minLevelStepper.intValue = value; }
        public int minScore { get => minScoreStepper.intValue; set => minScoreStepper.intValue = value; }
        public Province? province
        {
            get
            {
                // Index 0 stands for no province and maps to null; any other index n maps to
                // (Province)n. For example, index 0 gives null and index 3 gives (Province)3.
                return provinceDropdown.value == 0 ? null : ((Province?)provinceDropdown.value);
            }

            set
            {
                provinceDropdown.value = value == null ? 0 : ((int)value);
            }
        }

        public string title { get => StringUtils.StripSurrogatePairs(titleInputField.text); set => titleInputField.text = StringUtils.StripSurrogatePairs(value); }

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGroupService groupService, IAccountService accountService, IApplicationService applicationService, DiContainer diContainer, IStartupService startupService)
        {
            this._serviceRunner = serviceRunner;
            this._groupService = groupService;
            this._accountService = accountService;
            this._applicationService = applicationService;
            this._diContainer = diContainer;
            this._startupService = startupService;
        }

        /// <summary>
        /// Set Default values or null values.
        /// </summary>
        public void OnActivate()
        {
            SetDefaultValues();
        }
        
        /// <summary>
        /// Set Default values or null values.
        /// </summary>
        public void SetDefaultValues()
        {
            // Resets the form to its empty state and re-evaluates which of the create and edit
            // buttons to show.
            createButton.gameObject.SetActive(!isEditMode);
            editButton.gameObject.SetActive(isEditMode);

            titleInputField.text = "";
            descriptionInputField.text = "";
            groupBadgeView.badgeId = 0;
            minScoreStepper.SetValueSilently(minScoreStepper.defaultValue);
            minLevelStepper.SetValueSilently(minLevelStepper.defaultValue);
            provinceDropdown.value = 0;
            joinStateDropdown.value = 0;
            // The price label comes from the game settings rather than from a constant in this
            // class.
            priceCreateButton.text = _startupService.gameData.settings.creatingGroupCoins.ToString();
        }

        private void Awake()
        {
            // These listeners only play a click sound; OnDestroy removes them.
            minLevelStepper.onValueChange.AddListener(OnStepperValueChanged);
            minScoreStepper.onValueChange.AddListener(OnStepperValueChanged);
            joinStateDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
            provinceDropdown.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        private void CreateGroup()
        {
            // The checks run in order: level, non-blank title, then coins. The first one that
            // fails shows a prompt and returns without calling the service.
            if (_accountService.data.level < _minimumLevel)
            {
                _serviceRunner.Prompt($"برای ساخت گروه باید سطحت {_minimumLevel} باشه");
                return;
            }

            // Trimming rejects a title that is only whitespace.
            if (titleInputField.text.Trim() == "")
            {
                _serviceRunner.Prompt("نام گروه رو وارد کن");
                return;
            }

            // The same 10_000 amount is reported as a coin sink to GameAnalytics when creation
            // succeeds.
            if(_accountService.data.coins < 10_000)
            {
                _serviceRunner.Prompt("سکه کافی نداری");
                return;
            }

            var createGroupServiceInput = new CreateGroupServiceInput()
            {
                badge = badgeId,
                description = description,
                joiningState = joinState,
                minLevelToJoin = minLevel,
                minScoreToJoin = minScore,
                province = province,
                title = title,
            };

            // The callback stores the response, and onFinish reads it afterwards, so onFinish
            // relies on the callback having already run.
            ServiceResponse<CreateGroupServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_groupService.Create(createGroupServiceInput, (response) => serviceResponse = response)).onFinish = () =>
            {
                // A response already marked handled ends processing here. After that come success,
                // the YouAreInAnotherGroup case, and a generic error prompt. Every branch returns
                // true.
                if (serviceResponse.isHandled)
                {
                    return true;
                }
                if (serviceResponse.isSucceeded)
                {
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coin", 10_000, "CreateGroup", "CreateGroup");
                    onCreatedGroup?.Invoke();
                    return true;
                }

                if(serviceResponse.resultCode == ApiResultCode.YouAreInAnotherGroup)
                {
                    // onYouAreInAnotherGroup is raised only once the user closes this prompt.
                    _serviceRunner.Prompt("درخواست قبلیت برای عضویت به گروه پذیرفته شد").onClose = () =>
                    {
                        onYouAreInAnotherGroup.Invoke();
                    };

                    return true;
                }

                var error = _serviceRunner.Prompt(serviceResponse);
                // Retry reruns CreateGroup, including its local checks, only when the internet was
                // unreachable. Any other failure restarts the application.
                error.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        CreateGroup();

                        return;
                    }

                    _applicationService.Restart();
                };
                error.onQuit = _applicationService.Quit;

                return true;
            };
        }
        private void EditGroup()
        {
            // Only the Member role is blocked locally. Other roles reach the server, which can
            // still answer PermissionNotAllowed.
            if (_groupService.currentGroupUserRole == GroupRole.Member)
            {
                _serviceRunner.Prompt("دسترسی این کار رو نداری");
                return;
            }

            // Checks the filtered title property, so a title that is blank after filtering is
            // rejected.
            if (string.IsNullOrWhiteSpace(title))
            {
                _serviceRunner.Prompt("عنوان گروه رو وارد کن");
                return;
            }

            var editGroupServiceInput = new EditGroupServiceInput()
            {
                badge = badgeId,
                description = description,
                joiningState = joinState,
                minLevelToJoin = minLevel,
                minScoreToJoin = minScore,
                province = province,
                title = title,
            };

            ServiceResponse serviceResponse = null;
            _serviceRunner.Run(_groupService.Edit(editGroupServiceInput, (response) => serviceResponse = response)).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }
                if (serviceResponse.isSucceeded)
                {
                    // On success the page closes before onEditedGroup is raised.
                    Close();
                    onEditedGroup?.Invoke();

                    return true;
                }

                MessageBoxResult error = null;
                switch (serviceResponse.resultCode)
                {
                    // Permission failures get a fixed prompt and raise onPermissionNotAllowed. The
                    // prompt still gets the retry and quit handlers set below.
                    case ApiResultCode.PermissionNotAllowed:
                        error = _serviceRunner.Prompt("دسترسی این کار رو نداری");
                        onPermissionNotAllowed?.Invoke();

                        break;
                    default:
                        error = _serviceRunner.Prompt(serviceResponse);

                        break;

                }
             
                // Uses the same retry policy as CreateGroup: resend if offline, otherwise restart.
                error.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        EditGroup();

                        return;
                    }

                    _applicationService.Restart();
                };
                error.onQuit = _applicationService.Quit;

                return true;
            };
        }
        private void OnDestroy()
        {
            // Removes every listener on these four controls, including the ones added in Awake.
            minLevelStepper.onValueChange.RemoveAllListeners();
            minScoreStepper.onValueChange.RemoveAllListeners();
            joinStateDropdown.onValueChanged.RemoveAllListeners();
            provinceDropdown.onValueChanged.RemoveAllListeners();
        }

        private void OnDropdownValueChanged(int value)
        {
            AudioPlayer.instance.Play("AudioClick");
        }

        private void OnStepperValueChanged()
        {
            AudioPlayer.instance.Play("AudioClick");
        }

        private void OpenGroupBadgeDialogBox()
        {
            // Injecting the dialog's GameObject triggers GroupBadgeDialogBox.InjectServices, which
            // builds its badge list before Open is called.
            var dialogBox = DialogBoxManager.Get<GroupBadgeDialogBox>("GroupBadgeDialogBox");
            _diContainer.InjectGameObject(dialogBox.gameObject);

            // Lowers this dialog canvas's sorting order by one from its current value.
            dialogBox.GetComponent<Canvas>().sortingOrder--;
            // Passing -1 opens the picker with no badge preselected.
            dialogBox.Open(selectedBadgeId: -1);

            // A pick updates the badge shown on this form and closes the dialog.
            dialogBox.onSelect += (selectedBadgeId) =>
            {
                groupBadgeView.Set(selectedBadgeId);
                dialogBox.Close();
            };
        }

        private void Start()
        {
            // Each button runs its action first and then plays the click sound.
            createButton.onClick.AddListener(() =>
            {
                CreateGroup();
                AudioPlayer.instance.Play("AudioClick");
            });

            editButton.onClick.AddListener(() =>
            {
                EditGroup();
                AudioPlayer.instance.Play("AudioClick");
            });
            groupBadgeButton.onClick.AddListener(() =>
            {
                OpenGroupBadgeDialogBox();

                AudioPlayer.instance.Play("AudioClick");
            });
        }

        /// <summary>
        /// Activates the page GameObject; OnClose deactivates it before running the base close.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The page is opened first and then filled in. A null minLevel becomes 1 and a null
        /// minScore becomes 0, so Open with minLevel null and minScore 50 sets the steppers to 1
        /// and 50.
        /// </summary>
        public void Open(IPage parent, string title, string description, int badgeId, GroupJoiningState joinState, Province? province, int? minLevel, int? minScore)
        {
            Open(parent);

            this.title = title;
            this.description = description;
            this.badgeId = badgeId;
            this.joinState = joinState;
            this.province = province;
            this.minLevel = minLevel == null ? 1 : (int)minLevel;
            this.minScore = minScore == null ? 0 : (int)minScore;
            // Button visibility is recomputed here because this path does not go through
            // SetDefaultValues.
            createButton.gameObject.SetActive(!isEditMode);
            editButton.gameObject.SetActive(isEditMode);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);

            base.OnClose();
        }
    }
}
