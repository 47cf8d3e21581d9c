/*
 * Quits or restarts the application; a restart clears the current group through IGroupService
 * before it reloads the scene at build index 0.
 */
using Sysavan.Services;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sysavan.Presentation.Applications
{
	public class ApplicationService : IApplicationService
	{
		private readonly IGroupService _groupService;

		public ApplicationService(IGroupService groupService)
		{
			_groupService = groupService;
		}

		public void Quit()
		{
			Debug.Log("Quit Application");
			UnityEngine.Application.Quit();
		}

		public void Restart()
		{
			Debug.Log("Restart Application");
			_groupService.SetCurrentGroupToNull(true);
			// Loads the scene in single mode, which replaces all scenes that are loaded.
			SceneManager.LoadScene(0);
		}
	}
}
