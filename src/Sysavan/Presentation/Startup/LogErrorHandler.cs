/*
 * Watches Unity's log stream and reacts to every exception. It reports the exception through the
 * account service, then shows an error message box, and closing that box quits the application.
 * Awake subscribes to the log stream unless Initialize has already set the flag, and OnDestroy
 * unsubscribes.
 */
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Applications;
using Sysavan.Services;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Startup
{
	public class LogErrorHandler : MonoBehaviour
	{
		private IAccountService _accountService;
		private IApplicationService _applicationService;
		private bool _initialized;

		public void Initialize()
		{
			_initialized = true;
		}

		[Inject]
		public void InjectServices(IAccountService accountService, IApplicationService applicationService)
		{
			_accountService = accountService;
			_applicationService = applicationService;
		}

		private void Application_LogMessageReceived(string condition, string stackTrace, LogType type)
		{
			// Errors, warnings and plain logs are ignored. Each exception starts its own
			// coroutine, so several exceptions can open several dialogs.
			if (type != LogType.Exception) return;
			StartCoroutine(LogError(condition, stackTrace, type));
		}

		private void Awake()
		{
			if (_initialized) return;
			Application.logMessageReceived += Application_LogMessageReceived;
		}

		private IEnumerator LogError(string condition, string stackTrace, LogType type)
		{
			Sysavan.Services.Infrastructure.ServiceResponse serviceResponse = null;
			// The dialog opens only after the report request finishes, whatever the response was.
			yield return _accountService.LogError(condition, stackTrace, type, (response) => { serviceResponse = response; });

			DialogBoxManager.Get<MessageBox>()
				.Open("خطا", "متاسفانه خطایی رخ داده", MessageBoxFlags.Accept, MessageType.Error)
				.onClose += (dialogBox) => { _applicationService.Quit(); };
		}

		private void OnDestroy()
		{
			Application.logMessageReceived -= Application_LogMessageReceived;
		}
	}
}
