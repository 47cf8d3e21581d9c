/*
 * Collects a star rating and an optional text review and sends them to the support service. Awake
 * hides the submit button and the text field. Clicking a star selects it and every lower star,
 * shows submit, and shows the text field only for the three lowest positions. Submit sends the
 * review text and whether index 4 was the highest star chosen. On success it may open the market's
 * review dialog, then closes. Failures use the retry-or-quit prompt, which retries only on an
 * unreachable internet and otherwise restarts the application.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Markets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class ReviewDialogBox : DialogBox
    {
        // Constants
        public const int BTN_NONE = 0x0;
        public const int BTN_SUBMIT = 0x1;
        public const int BTN_CANCEL = 0x2;
        public const int BTN_ALL_BUTTONS = ReviewDialogBox.BTN_SUBMIT | ReviewDialogBox.BTN_CANCEL;

        // Fields
        public Button cancelButton;
        private IApplicationService _applicationService;
        private int _buttonFlags;
        private IMarketService _marketService;
        private ServiceRunner _serviceRunner;
        private ISupportService _supportService;

        [Header("Buttons")]
        public Button submitButton;
        public TMP_InputField reviewInputField;
        public ReviewStar[] stars;

        // Properties
        public virtual int buttonFlags
        {
            get => this._buttonFlags;
            set
            {
                // Only the cancel button follows the mask; submit visibility is driven by star
                // clicks, so BTN_SUBMIT has no visible effect here.
                this._buttonFlags = value;
                this.cancelButton?.gameObject.SetActive((value & ReviewDialogBox.BTN_CANCEL) != 0);
            }
        }
        public string Review => StringUtils.StripSurrogatePairs(this.reviewInputField.text);
        public int selectedButton { get; protected set; }
        /// <summary>
        /// Scans from the last star down and returns the index of the highest selected one. It
        /// returns 0 if none is selected, which is the same value as the first star alone. Example:
        /// stars 0 to 2 on gives 2.
        /// </summary>
        public int selectedStar
        {
            get
            {
                for (var i = this.stars.Length - 1; i >= 0; i--)
                    if (this.stars[i].selected)
                        return i;
                return 0;
            }
        }

        // Methods
        public override void Escape()
        {
            // Escape acts only while cancel is in the mask, then takes the cancel path.
            if ((this.buttonFlags & ReviewDialogBox.BTN_CANCEL) != 0)
            {
                base.Escape();
                this.OnButtonClick(this.cancelButton);
            }
        }
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, ISupportService supportService, IMarketService marketService, IApplicationService applicationService)
        {
            this._serviceRunner = serviceRunner;
            this._supportService = supportService;
            this._marketService = marketService;
            this._applicationService = applicationService;
        }
        public new ReviewDialogBox Open()
        {
            // Shows cancel; the submit bit is stored but submit stays hidden until a star is
            // clicked.
            this.SetButtons(ReviewDialogBox.BTN_SUBMIT | ReviewDialogBox.BTN_CANCEL);
            base.Open();
            return this;
        }
        public ReviewDialogBox SetButtons(int buttonFlags)
        {
            this.buttonFlags = buttonFlags;
            return this;
        }

        // Events
        public event Action onSubmitButtonClick;
        public event Action onSubmitDone;
        protected override void Awake()
        {
            base.Awake();
            // Submit starts hidden and appears once any star is clicked.
            this.submitButton.gameObject.SetActive(false);
            this.submitButton.onClick.AddListener(() => this.OnButtonClick(this.submitButton));
            this.cancelButton.onClick.AddListener(() => this.OnButtonClick(this.cancelButton));
            for (var i = 0; i < this.stars.Length; i++)
            {
                // Copies i so each lambda keeps its own index; capturing the shared loop variable
                // would give every star the final value of i.
                var starIndex = i;
                this.stars[i].onClick += () => this.OnClickStar(starIndex);
            }

            // The text input also starts hidden; OnClickStar decides whether to show it.
            this.reviewInputField.gameObject.SetActive(false);
        }
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");
            if (sender == this.submitButton)
            {
                this.selectedButton = ReviewDialogBox.BTN_SUBMIT;
                this.onSubmitButtonClick?.Invoke();
                this.Submit(this.onSubmitDone);
            }
            else if (sender == this.cancelButton)
            {
                this.selectedButton = ReviewDialogBox.BTN_CANCEL;
                this.Close();
            }
            else
            {
                this.selectedButton = ReviewDialogBox.BTN_NONE;
            }
        }
        /// <summary>
        /// Runs after the star's own toggle and overrides it: stars 0 to index are set on and the
        /// rest off. Example: index 2 turns on stars 0, 1 and 2 and shows the text field, while
        /// index 3 or higher hides it.
        /// </summary>
        private void OnClickStar(int index)
        {
            for (var i = 0; i < this.stars.Length; i++)
                this.stars[i].selected = i <= index;
            this.reviewInputField.gameObject.SetActive(index < 3);
            this.submitButton.gameObject.SetActive(true);
        }
        private void Submit(Action onDone)
        {
            ServiceResponse serviceResponse = null;
            // The flag passed to Rate is true only when selectedStar is 4.
            this._serviceRunner.Run(this._supportService.Rate(this.Review, this.selectedStar == 4,
                response => serviceResponse = response), priority: AsyncTaskPriority.High).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        // A highest selected index of 3 or more also opens the market service's
                        // review dialog before this dialog closes.
                        if (this.selectedStar >= 3)
                            this._marketService.ShowReviewDialogBox();

                        this.Close().onClose += dialogBox => onDone?.Invoke();
                        return true;
                    }
                    var messageBoxResult = this._serviceRunner
                        .Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    messageBoxResult.onRetry = () =>
                    {
                        // The retry re-enters Submit with the same onDone; any other failure
                        // restarts the application.
                        if (serviceResponse.isInternetNotReachable)
                            this.Submit(onDone);
                        else this._applicationService.Restart();
                    };
                    messageBoxResult.onQuit = this._applicationService.Quit;
                    return true;
                };
        }
    }
}
