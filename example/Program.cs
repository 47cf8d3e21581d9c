// The example host: Unity's part of the game (player settings, the project's installers and their asset data,
// the resource prefabs, the scene table with the scene data the code reads), then the player loop.
using System;
using System.IO;
using GameAnalyticsSDK;
using IngameDebugConsole;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Account;
using Sysavan.Presentation.Installers;
using Sysavan.Presentation.Startup;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Example
{
    public static class Program
    {
        // Usage: Example [data-folder]; GAMESERVER_PORT is the server stand-in's port. Typed commands come on standard input.
        public static void Main(string[] args)
        {
            // The data folder comes from the first argument, else from the SYSAVAN_DATA variable,
            // else from the relative path "player-data".
            var dataFolder = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SYSAVAN_DATA") ?? "player-data";
            // The port defaults to 5080. A variable that is not a whole number makes int.Parse
            // throw before anything boots.
            Host.Boot(dataFolder, int.Parse(Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5080"));
            // Run starts only after Boot has registered the scenes and asked for the first one.
            EngineHost.Run(Console.In);
        }
    }

    public static partial class Host
    {
        // Unity reads assets by its serializer's rules: [Serializable] classes by their fields.
        static readonly JsonSerializerSettings AssetFormat = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
        };

        /// <summary>
        /// Set by Boot; it stays null until Boot has run.
        /// </summary>
        public static SysavanGameSettingsInstaller settings { get; private set; }

        /// <summary>
        /// The steps run in order: Reset first, then the settings are loaded before their server
        /// addresses are overwritten, and every prefab and scene is registered before LoadScene.
        /// </summary>
        public static void Boot(string dataFolder, int serverPort)
        {
            EngineHost.Reset(dataFolder);
            Application.version = "1.0.0";
            Application.identifier = "com.jaltelio.sysavan";
            Application.productName = "Sysavan";

            settings = Asset<SysavanGameSettingsInstaller>();
            // The host address from the asset file is replaced by the local machine at the given
            // port. The ping address is that host address plus a trailing slash.
            settings.serverSettings.hostAddress = $"http://127.0.0.1:{serverPort}";
            settings.serverSettings.pingAddress = settings.serverSettings.hostAddress + "/";
            // It is registered at Zenject's ProjectContext resource path, where Zenject looks it
            // up. It gets ServicesInstaller and five asset installers, the first being the
            // settings loaded above.
            var projectContext = Prefab<ProjectContext>(ProjectContext.ProjectContextResourcePath);
            projectContext.monoInstallers.Add(projectContext.gameObject.AddComponent<ServicesInstaller>());
            projectContext.scriptableObjectInstallers.AddRange(new ScriptableObjectInstaller[]
            {
                settings, Asset<AudioDatabaseInstaller>(), Asset<AvatarDescriptorInstaller>(),
                Asset<CategoryDescriptorInstaller>(), Asset<GroupBadgeDescriptorInstaller>()
            });
            Prefab<GameAnalytics>("GameAnalytics");
            Prefab<SceneContext>("SceneContext");
            Prefab<DebugLogManager>("DebugLogManager");
            Prefab<MessageBox>("Dialogs/MessageBox");
            Prefab<ProgressBox>("Dialogs/Progressbox");
            Prefab<LoginBox>("Dialogs/LoginBox");
            // Each sticker is a blank sprite registered as "Stickers/" followed by its name.
            foreach (var sticker in new[] { "x_-1000_-1000", "x_1_1", "x_1_2", "x_1_3", "x_1_4", "x_2_5", "x_2_6", "x_2_7", "x_2_8" })
                EngineHost.RegisterResource("Stickers/" + sticker, new Sprite { name = sticker });

            EngineHost.AddScene("StartupUI", StartupScene);
            EngineHost.AddScene("AccountUI", AccountScene);
            EngineHost.AddScene("HomePageUI", HomeScene);
            // All three scenes are added before this load, StartupUI first.
            SceneManager.LoadScene(0);
        }

        static void StartupScene()
        {
            var ui = new GameObject("StartupUI").AddComponent<StartupUI>();
            // These three paths are prefabs that Boot registered, so each one names an existing
            // resource.
            ui.resources = new[] { Resource("GameAnalytics"), Resource("SceneContext"), Resource("DebugLogManager") };
            ui.progressSplitter = Child(ui.gameObject, "progressSplitter").AddComponent<ProgressSplitter>();
            // With weights 1, 3 and 1, the middle segment holds three fifths of the total weight
            // and has four steps.
            ui.progressSplitter.segments = new[] { Segment(1, 1), Segment(3, 4), Segment(1, 1) };
        }

        static void AccountScene()
        {
            new GameObject("SceneContext").AddComponent<SceneContext>();
            var ui = new GameObject("AccountUI").AddComponent<AccountUI>();
            ui.guestAccountListViewPanel = Child(ui.gameObject, "guestAccountListViewPanel");
            ui.guestAccountListViewContainer = Child(ui.guestAccountListViewPanel, "guestAccountListViewContainer").transform;
        }

        static T Asset<T>() where T : ScriptableObject
        {
            // Reads Assets/<type name>.json next to the program. Values in the JSON overwrite the
            // fields set at creation, and fields missing from the file keep those values. A
            // missing file makes File.ReadAllText throw.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = typeof(T).Name;
            var file = Path.Combine(AppContext.BaseDirectory, "Assets", typeof(T).Name + ".json");
            JsonConvert.PopulateObject(File.ReadAllText(file), asset, AssetFormat);
            return asset;
        }

        static T Prefab<T>(string path) where T : Component
        {
            // The GameObject is named after the last path segment, so "Dialogs/MessageBox" gives
            // "MessageBox", while the resource is registered under the full path.
            var prefab = EngineHost.MakeAsset(new GameObject(Path.GetFileName(path)));
            EngineHost.RegisterResource(path, prefab);
            return prefab.AddComponent<T>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            // Passing false for worldPositionStays keeps the child's local position, rotation and
            // scale as created.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        static StartupUI.ResourceModel Resource(string path) => new StartupUI.ResourceModel { enabled = true, path = path };

        static ProgressSplitter.Segment Segment(float weight, int steps) => new ProgressSplitter.Segment { weight = weight, steps = steps };
    }
}
