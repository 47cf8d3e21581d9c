/*
 * Adds three things to the TapsellAds base: a progress dialog while an ad is requested and shown,
 * an error message box on failure, and a server check before energy is granted. Once an ad is
 * shown, OnVerifying asks IAdsService, through ServiceRunner, to mark it as seen. If that succeeds
 * and the view was completed and rewarded, the configured energy reward is added and onReward and
 * onVerified are raised. With verification switched off, the reward is granted at once. A failed
 * check is reported as VerifyError and offers retry or quit.
 */
using System;
using Sysavan.Core.Ads;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Ads;
using Zenject;

namespace Sysavan.Presentation.Ads
{
	public class SysavanTapsellAds : TapsellAds
	{
		/// <summary>
		/// Error code reported through OnError when marking the ad as seen fails, so it reaches the
		/// same path as ad errors.
		/// </summary>
		public const int VerifyError = 4;
		public bool autoInitialize = true;
		public bool enableVerification = true;
		private IAccountService _accountService;
		private IAdsService _adsService;
		private IApplicationService _applicationService;
		private ProgressBox _progressBox;
		private ServiceRunner _serviceRunner;
		private IStartupService _startupService;

		public event Action<string> onReward;
		public event Action<string> onVerified;

		[Inject]
		public void InjectServices(ServiceRunner serviceRunner, IAdsService adsService, IAccountService accountService,
			IStartupService startupService, IApplicationService applicationService)
		{
			_serviceRunner = serviceRunner;
			_adsService = adsService;
			_accountService = accountService;
			_startupService = startupService;
			_applicationService = applicationService;
		}

		public override void RequestAndShowAd(string zoneId = null)
		{
			base.RequestAndShowAd(zoneId);
			// The dialog is closed later by OnError or OnShowed, which touch it only while
			// isRequestingAndShowingAd is set.
			_progressBox = DialogBoxManager.Get<ProgressBox>("Progressbox");
			_progressBox.Open();
		}

		protected override void OnError(int code, string zoneId, string message)
		{
			// The error message box opens only after the progress box has finished closing,
			// through its onClose callback.
			if (isRequestingAndShowingAd)
				_progressBox.Close().onClose += dialogBox =>
				{
					_progressBox = null;
					DialogBoxManager.Get<MessageBox>().Open(
						"خطا",
						$"{"متاسفانه خطایی رخ داده"}\n{code}\n{message}");
				};
			base.OnError(code, zoneId, message);
		}

		protected override void OnShowed(AdShowResult result)
		{
			if (isRequestingAndShowingAd)
			{
				_progressBox.Close();
				_progressBox = null;
			}

			base.OnShowed(result);
			// With verification, a reward needs a completed and rewarded view; without it,
			// OnReward runs for every shown ad whatever the result.
			if (enableVerification)
				OnVerifying(result.adId, result.zoneId, result.completed && result.rewarded);
			else
				OnReward(result.zoneId);
		}

		private void Awake()
		{
			if (autoInitialize)
				Initialize();
		}

		private void OnReward(string zoneId)
		{
			// Adds the energy amount from the startup game settings to the account's energies.
			_accountService.data.energies += _startupService.gameData.settings.videoSeenEnergiesReward;
			onReward?.Invoke(zoneId);
		}

		private void OnVerified(string zoneId)
		{
			OnReward(zoneId);
			onVerified?.Invoke(zoneId);
		}

		private void OnVerifying(string adId, string zoneId, bool userRewarded)
		{
			// The response callback fills this before onFinish reads it.
			ServiceResponse serviceResponse = null;
			_serviceRunner.Run(_adsService.MarkAdAsSeen(response => { serviceResponse = response; }), false,
					AsyncTaskPriority.High)
				.onFinish += () =>
			{
				// A response that is already handled ends here, with no reward and no prompt.
				if (serviceResponse.isHandled)
					return true;
				if (serviceResponse.isSucceeded)
				{
					if (userRewarded)
						OnVerified(zoneId);
					return true;
				}

				OnError(VerifyError, zoneId, serviceResponse.errorMessage);
				var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
				messageBoxResult.onRetry += () =>
				{
					// Only a connectivity failure retries the verification, by calling this method
					// again; on any other failure, Retry restarts the application.
					if (serviceResponse.isInternetNotReachable)
						OnVerifying(adId, zoneId, userRewarded);
					else
						_applicationService.Restart();
				};
				messageBoxResult.onQuit += _applicationService.Quit;

				return true;
			};
		}
	}
}
