/*
 * Provides debug console commands that print app and server info, change the server host address,
 * set the target frame rate and toggle an on-screen FPS counter. Zenject hands ServerSettings to
 * Initialize, which stores it in a static field. Start stores this component in a static field and
 * registers the commands with DebugLogConsole. This lets the static command methods reach both the
 * injected settings and this component's GameObject. Commands that use _serverSettings need
 * injection to have happened, and ToggleFPSCounter needs Start to have run so _instance is set.
 */
using Sysavan.Core.Applications;
using Sysavan.WebApi.Infrastructure;
using IngameDebugConsole;
using System;
using System.IO;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Startup
{
	public class ConsoleCommands : MonoBehaviour
	{
		/// <summary>
		/// Created lazily by ToggleFPSCounter on this component's GameObject and reused on later
		/// toggles.
		/// </summary>
		private static FPSCounter _fpsCounter;
		private static ConsoleCommands _instance;
		private static bool _isFpsEnabled;
		private static ServerSettings _serverSettings;

		[Inject]
		public void Initialize(ServerSettings serverSettings)
		{
			_serverSettings = serverSettings;
		}

		public static void PrintAppInfo()
		{
			print("Packagename: '" + Application.identifier + "'\n" +
				"Product Name: '" + Application.productName + "'\n" +
				"Installer Name: '" + Application.installerName + "'\n" +
				"dataPath: '" + Application.dataPath + "'\n" +
				"persistentDataPath: '" + Application.persistentDataPath + "'\n" +
				$"Sandbox Type: {Application.sandboxType}\n" +
				$"SC: '{SignatureValidator.GetSignatureHashCode()}'\n" +
				$"Genuine: {Application.genuine}");
		}

		public static void PrintServerIP()
		{
			print("Server IP: " + _serverSettings.hostAddress);
		}

		public static void SetFPS(int value)
		{
			// A value of 0 picks the display's refresh rate, so "fps 0" on a 60 Hz display sets
			// 60; any other value is used as given.
			Application.targetFrameRate = value == 0 ? Screen.currentResolution.refreshRate : value;
		}

		public static void SetServerIP(string ip)
		{
			_serverSettings.hostAddress = "http://" + ip;
			print("Server IP changed to " + _serverSettings.hostAddress);
		}

		public static void ToggleFPSCounter()
		{
			// The flag flips before the counter is created, so the first toggle turns it on.
			_isFpsEnabled = !_isFpsEnabled;
			// Unity's object check also treats a destroyed counter as missing, so a new one is
			// added in that case.
			if (!_fpsCounter)
			{
				_fpsCounter = _instance.gameObject.AddComponent<FPSCounter>();
				_fpsCounter.sizeScale = 2;
			}

			_fpsCounter.enabled = _isFpsEnabled;
		}

		private static void ReadCachedDeviceId()
		{
			try
			{
				var filePath = Path.Combine(Application.persistentDataPath, "cachedDeviceId.txt");
				// When no cached id exists, the current device identifier is printed instead; IO
				// failures are printed, not thrown.
				if (!File.Exists(filePath))
				{
					print("No cachedDeviceId found (current: " + SystemInfo.deviceUniqueIdentifier + ")");
					return;
				}

				var id = File.ReadAllText(filePath);
				print("cachedDeviceId: " + id);
			}
			catch (Exception ex)
			{
				print(ex.Message);
			}
		}

		private static void WriteCachedDeviceId()
		{
			try
			{
				var filePath = Path.Combine(Application.persistentDataPath, "cachedDeviceId.txt");
				// The id is written only once, and an existing file is never overwritten.
				if (File.Exists(filePath))
				{
					return;
				}

				File.WriteAllText(filePath, SystemInfo.deviceUniqueIdentifier);
				print("cachedDeviceId: " + SystemInfo.deviceUniqueIdentifier);
			}
			catch (Exception ex)
			{
				print(ex.Message);
			}
		}

		private void OnDestroy()
		{
			_instance = null;
		}

		private void Start()
		{
			_instance = this;
			// Each console name is bound to the method with the given name on this instance.
			DebugLogConsole.AddCommandInstance("svrip", "Set Server IP", "SetServerIP", this);
			DebugLogConsole.AddCommandInstance("psvrip", "Print Server IP", "PrintServerIP", this);
			DebugLogConsole.AddCommandInstance("appinfo", "Print App info", "PrintAppInfo", this);
			DebugLogConsole.AddCommandInstance("pfps", "Toggle FPS Counter", "ToggleFPSCounter", this);
			DebugLogConsole.AddCommandInstance("fps", "Set FPS (0 means display refresh rate)", "SetFPS", this);
		}
	}
}
