// Stand-in for Zenject (Extenject): installers, the project-wide ProjectContext and the per-scene SceneContext.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class MonoInstallerBase : MonoBehaviour
    {
        protected internal DiContainer Container { get; set; }

        public virtual void InstallBindings() => throw new NotImplementedException();
    }

    public class MonoInstaller : MonoInstallerBase { }

    public class ScriptableObjectInstallerBase : ScriptableObject
    {
        protected internal DiContainer Container { get; set; }

        public virtual void InstallBindings() => throw new NotImplementedException();
    }

    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase { }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived> { }

    public abstract class Context : MonoBehaviour
    {
        public List<ScriptableObjectInstaller> scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public List<MonoInstaller> monoInstallers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        protected void Install(DiContainer container)
        {
            Container = container;
            foreach (var installer in scriptableObjectInstallers)
            {
                installer.Container = container;
                installer.InstallBindings();
            }
            foreach (var installer in monoInstallers)
            {
                installer.Container = container;
                installer.InstallBindings();
            }
        }
    }

    // Made on first use from the "ProjectContext" resource (a prefab the host registers) or empty; lives for the whole run.
    public class ProjectContext : Context
    {
        public const string ProjectContextResourcePath = "ProjectContext";
        static ProjectContext _instance;

        public static bool HasInstance => _instance != null;

        public static ProjectContext Instance
        {
            get
            {
                if (HasInstance) return _instance;
                var prefab = Resources.Load(ProjectContextResourcePath) as GameObject;
                var go = prefab ? Object.Instantiate(prefab) : new GameObject(nameof(ProjectContext));
                go.name = nameof(ProjectContext);
                DontDestroyOnLoad(go);
                _instance = go.GetComponent<ProjectContext>();
                if (!_instance) _instance = go.AddComponent<ProjectContext>();
                _instance.Install(new DiContainer { DefaultParent = go.transform });
                _instance.Container.InjectGameObject(go);
                return _instance;
            }
        }
    }

    // Runs before the scene's other Awakes: installs its installers, then injects every scene object not yet injected.
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        void Awake()
        {
            Install(new DiContainer(ProjectContext.Instance.Container));
            var behaviours = new List<MonoBehaviour>();
            foreach (var root in EngineHost.Roots.ToList()) DiContainer.MonoBehavioursUnder(root, behaviours);
            foreach (var behaviour in behaviours.Where(b => !DiContainer.IsInjected(b))) Container.Inject(behaviour);
        }
    }
}
