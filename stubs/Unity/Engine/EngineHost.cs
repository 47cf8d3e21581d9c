// Stand-in for the Unity player: the object registry, lifecycle messages, player loop, coroutines, scenes and the typed-command player.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static readonly Stopwatch _clock = Stopwatch.StartNew();
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
        internal static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<Component> _behaviours = new List<Component>(), _starts = new List<Component>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<(Object obj, double due)> _destroys = new List<(Object, double)>();
        static readonly ConcurrentQueue<(SendOrPostCallback d, object state)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
        static readonly ConcurrentQueue<string> _commands = new ConcurrentQueue<string>();
        static readonly HostContext _context = new HostContext();
        static readonly string[] Loops = { "Update", "LateUpdate", "FixedUpdate", "OnGUI" };
        static (int index, AsyncOperation op)? _pendingScene;
        static int _suppress;
        static bool _inFrame, _dirty;
        static double _lastFrame = -1;
        static volatile bool _inputEnded;

        class Invocation { public MonoBehaviour owner; public string name; public double next, rate; public bool cancelled; }

        class HostContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        public static bool quitRequested { get; private set; }
        public static int activeSceneIndex { get; private set; } = -1;
        public static event Action onReset;
        public static void RequestQuit() => quitRequested = true;

        public static IEnumerable<GameObject> Roots =>
            _objects.Where(go => !go._destroyed && go.transform._parent == null && !go._asset).ToList();

        public static void Reset(string persistentDataPath = null)
        {
            Hosted(() =>
            {
                foreach (var go in _objects.ToArray())
                    if (!go._destroyed && go.transform._parent == null) DestroyNow(go);
            });
            foreach (var go in _objects) go._destroyed = true;
            _objects.Clear(); _behaviours.Clear(); _starts.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroys.Clear();
            _scenes.Clear(); _resources.Clear();
            while (_posted.TryDequeue(out _)) { }
            while (_commands.TryDequeue(out _)) { }
            _pendingScene = null; _suppress = 0; _lastFrame = -1; quitRequested = false; activeSceneIndex = -1;
            Time._time = Time._unscaledTime = Time._deltaTime = Time._unscaledDeltaTime = Time._fixedTime = 0;
            Time._frameCount = 0; Time.timeScale = 1;
            Application.persistentDataPath = persistentDataPath;
            onReset?.Invoke();
        }

        public static void AddScene(string name, Action build) => _scenes.Add((name, build));
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go) MakeAsset(go.transform.root.gameObject);
            _resources[Resources.Normal(path)] = asset;
        }

        public static GameObject MakeAsset(GameObject go)
        {
            var was = go.activeInHierarchy;
            if (go.transform._parent != null) { go.transform._parent._children.Remove(go.transform); go.transform._parent = null; }
            go._asset = true;
            ActiveChanged(go, was);
            return go;
        }

        // ---------------------------------------------------------------- player loop

        public static void Frame()
        {
            if (_inFrame) throw new InvalidOperationException("EngineHost.Frame() re-entered");
            Hosted(() =>
            {
                _inFrame = true;
                try { RunFrame(); } finally { _inFrame = false; }
            });
        }

        static void RunFrame()
        {
            var now = _clock.Elapsed.TotalSeconds;
            var dt = _lastFrame < 0 ? 1.0 / 60 : Math.Clamp(now - _lastFrame, 0, 1.0 / 3);
            _lastFrame = now;
            Time._unscaledDeltaTime = dt; Time._deltaTime = dt * Time.timeScale;
            Time._time += Time._deltaTime; Time._unscaledTime += dt; Time._frameCount++;
            if (_pendingScene is var (index, op)) { _pendingScene = null; LoadSceneNow(index, op); }
            ExecuteCommand();
            RunStarts();
            // At most five FixedUpdate steps run per frame here, and the next line drops any
            // remaining backlog, while Unity bounds fixed-step catch-up only by
            // Time.maximumDeltaTime.
            for (var i = 0; i < 5 && Time._fixedTime + Time.fixedDeltaTime <= Time._time; i++)
            {
                Time._fixedTime += Time.fixedDeltaTime;
                RunLoop("FixedUpdate");
            }
            if (Time._fixedTime + Time.fixedDeltaTime <= Time._time) Time._fixedTime = Time._time;
            RunLoop("Update");
            for (var n = _posted.Count; n > 0 && _posted.TryDequeue(out var p); n--) Guard(() => p.d(p.state));
            RunInvokes();
            RunCoroutines(false);
            RunLoop("LateUpdate");
            // OnGUI runs once per frame here with no GUI event, while Unity calls it once for each
            // GUI event, at least for layout and repaint.
            RunLoop("OnGUI");
            RunCoroutines(true);
            foreach (var d in _destroys.ToArray())
                if (d.due < 0 || Time._time >= d.due) { _destroys.Remove(d); DestroyNow(d.obj); }
            if (_dirty) { _dirty = false; _objects.RemoveAll(o => o._destroyed); _behaviours.RemoveAll(c => c._destroyed); }
            _coroutines.RemoveAll(c => c._done);
            _invokes.RemoveAll(i => i.cancelled);
        }

        static void Hosted(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            Application.mainThreadId = Environment.CurrentManagedThreadId;
            try { action(); } finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        public static void RunFor(double seconds)
        {
            var end = _clock.Elapsed.TotalSeconds + seconds;
            while (_clock.Elapsed.TotalSeconds < end) Paced(Frame);
        }

        public static bool RunUntil(Func<bool> condition, double timeoutSeconds = 10)
        {
            var end = _clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (_clock.Elapsed.TotalSeconds >= end) return false;
                Paced(Frame);
            }
            return true;
        }

        public static void Run(TextReader input)
        {
            _inputEnded = false;
            new Thread(() =>
            {
                try { string line; while ((line = input.ReadLine()) != null) _commands.Enqueue(line); }
                catch (Exception) { }
                _inputEnded = true;
            }) { IsBackground = true, Name = "player input" }.Start();
            while (!quitRequested)
            {
                Paced(Frame);
                if (_inputEnded && _commands.IsEmpty) quitRequested = true;
            }
        }

        static void Paced(Action frame)
        {
            var start = _clock.Elapsed.TotalSeconds;
            frame();
            var rest = start + 1.0 / 60 - _clock.Elapsed.TotalSeconds;
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
        }

        static void ExecuteCommand()
        {
            if (!_commands.TryPeek(out var line)) return;
            var done = true;
            Guard(() => done = CommandConsole.Execute(line, Console.Out));
            Console.Out.Flush();
            if (done) _commands.TryDequeue(out _);
        }

        static void RunStarts()
        {
            for (var round = 0; _starts.Count > 0 && round < 100; round++)
            {
                var batch = _starts.ToArray();
                _starts.Clear();
                foreach (var c in batch)
                {
                    c._startQueued = false;
                    if (c._destroyed || c._started || !c._enabledLive) continue;
                    c._started = true;
                    if (Call(c, "Start", null, out var result) && result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
                }
            }
        }

        static void RunLoop(string message)
        {
            foreach (var c in _behaviours.ToArray())
                if (c._started && c._enabledLive && !c._destroyed) Call(c, message, null, out _);
        }

        // ---------------------------------------------------------------- lifecycle

        internal static void Register(GameObject go) => _objects.Add(go);

        static void Track(Component c)
        {
            var t = c.GetType();
            if (!(c is MonoBehaviour) || !Loops.Any(m => Method(t, m, 0) != null)) return;
            var order = Order(c.GetType());
            var i = _behaviours.Count;
            while (i > 0 && Order(_behaviours[i - 1].GetType()) > order) i--;
            _behaviours.Insert(i, c);
        }

        internal static void Added(Component c)
        {
            Track(c);
            if (_suppress == 0 && c.gameObject.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            c._awoken = true;
            Call(c, "Awake", null, out _);
            if (!c._destroyed && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy) Enable(c);
        }

        static void Enable(Component c)
        {
            if (c._enabledLive) return;
            c._enabledLive = true;
            Call(c, "OnEnable", null, out _);
            if (!c._started && !c._startQueued && c is MonoBehaviour) { c._startQueued = true; _starts.Add(c); }
        }

        static void Disable(Component c)
        {
            if (!c._enabledLive) return;
            c._enabledLive = false;
            Call(c, "OnDisable", null, out _);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b._awoken || b._destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(b); else Disable(b);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            var now = go.activeInHierarchy;
            if (was == now) return;
            if (now) { if (_suppress == 0) ActivateTree(go); }
            else DeactivateTree(go);
        }

        static List<Component> TreeComponents(GameObject go, bool activeOnly, List<Component> into = null)
        {
            into ??= new List<Component>();
            into.AddRange(go._components);
            foreach (var child in go.transform._children)
                if (!activeOnly || child.gameObject._activeSelf) TreeComponents(child.gameObject, activeOnly, into);
            return into;
        }

        static void ActivateTree(GameObject go)
        {
            foreach (var c in TreeComponents(go, true))
            {
                if (c._destroyed || !c.gameObject.activeInHierarchy) continue;
                if (!c._awoken) Awaken(c);
                else if (!(c is Behaviour b) || b.enabled) Enable(c);
            }
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in TreeComponents(go, true))
            {
                Disable(c);
                if (c is MonoBehaviour m) StopCoroutines(m, co => true);
            }
        }

        static void AwakenAll(IEnumerable<GameObject> objects)
        {
            var list = objects.SelectMany(go => go._components).Where(c => !c._awoken).OrderBy(c => Order(c.GetType())).ThenBy(c => c._id).ToList();
            foreach (var c in list)
                if (!c._awoken && !c._destroyed && c.gameObject.activeInHierarchy) Awaken(c);
        }

        internal static void ScheduleDestroy(Object obj, float t) => _destroys.Add((obj, t > 0 ? Time._time + t : -1));

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var all = TreeComponents(go, false);
                    if (go.activeInHierarchy) DeactivateTree(go);
                    foreach (var c in all)
                    {
                        if (c is MonoBehaviour m) { StopCoroutines(m, co => true); CancelInvoke(m, null); }
                        if (c._awoken && !c._destroyed) Call(c, "OnDestroy", null, out _);
                    }
                    foreach (var c in all) { c._destroyed = true; c._gameObject._destroyed = true; }
                    go.transform._parent?._children.Remove(go.transform);
                    go.transform._parent = null;
                    _dirty = true;
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Disable(c);
                    if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
                    if (c._awoken) Call(c, "OnDestroy", null, out _);
                    c._destroyed = true;
                    c.gameObject._components.Remove(c);
                    _dirty = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeAssets)
        {
            for (var i = 0; i < _objects.Count; i++)
            {
                var go = _objects[i];
                if (go._destroyed || (!includeAssets && go.isAsset)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go._components) if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---------------------------------------------------------------- messages by name

        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();

        static int Order(Type t)
        {
            if (!_orders.TryGetValue(t, out var o))
                _orders[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }

        static MethodInfo Method(Type type, string name, int argc)
        {
            if (_methods.TryGetValue((type, name, argc), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc);
            return _methods[(type, name, argc)] = found;
        }

        static bool Call(object target, string name, object[] args, out object result)
        {
            result = null;
            var m = Method(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return false;
            var previous = SynchronizationContext.Current;
            if (previous != _context) SynchronizationContext.SetSynchronizationContext(_context);
            try { result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); }
            finally { if (previous != _context) SynchronizationContext.SetSynchronizationContext(previous); }
            return true;
        }

        internal static bool Message(object target, string name, object value = null)
        {
            if (value != null && Method(target.GetType(), name, 1) is MethodInfo m && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                return Call(target, name, new[] { value }, out _);
            return Call(target, name, null, out _);
        }

        static void Guard(Action action)
        {
            try { action(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------------------------------------------------------- coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in _coroutines)
                if (co._owner == (object)owner && !co._done && which(co)) co._done = true;
        }

        static void Step(Coroutine co)
        {
            for (var steps = 0; !co._done; steps++)
            {
                // After 100000 steps without a wait, the coroutine is parked until the next frame,
                // while in Unity a coroutine that never yields a wait blocks the player loop.
                if (steps > 100000) { co._wait = null; co._waitFrame = Time._frameCount; return; }
                var top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co._done = true; return; }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) co._done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { co._stack.Push(inner); continue; }
                co._wait = y;
                co._waitFrame = Time._frameCount;
                if (y is WaitForSeconds w) co._waitUntil = Time._time + w._seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done) continue;
                if (co._owner._destroyed) { co._done = true; continue; }
                if ((co._wait is WaitForEndOfFrame) != endOfFrame) continue;
                var ready = co._wait switch
                {
                    WaitForEndOfFrame _ => true,
                    WaitForSeconds _ => co._waitFrame < Time._frameCount && Time._time >= co._waitUntil,
                    AsyncOperation op => co._waitFrame < Time._frameCount && op.isDone,
                    Coroutine other => other._done,
                    _ => co._waitFrame < Time._frameCount,
                };
                if (ready) Step(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate) =>
            _invokes.Add(new Invocation { owner = owner, name = name, next = Time._time + time, rate = rate });

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (var i in _invokes) if (i.owner == (object)owner && (name == null || i.name == name)) i.cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (i.cancelled || i.owner._destroyed) { i.cancelled = true; continue; }
                if (Time._time < i.next) continue;
                if (i.rate < 0) i.cancelled = true;
                else i.next = Math.Max(i.next + i.rate, Time._time);
                if (!Call(i.owner, i.name, null, out _)) Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.name} couldn't be called.");
            }
        }

        // ---------------------------------------------------------------- scenes

        internal static int SceneIndex(string name) => _scenes.FindIndex(s => s.name == name);

        internal static void RequestScene(int index, AsyncOperation op)
        {
            if (index < 0 || index >= _scenes.Count)
            {
                Debug.LogError($"Scene with build index {index} couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (_inFrame || op != null) _pendingScene = (index, op);
            else Hosted(() => LoadSceneNow(index, null));
        }

        static void LoadSceneNow(int index, AsyncOperation op)
        {
            foreach (var go in _objects.ToArray())
                if (!go._destroyed && go.transform._parent == null && !go._asset && !go._dontDestroy) DestroyNow(go);
            _starts.RemoveAll(c => c._destroyed);
            activeSceneIndex = index;
            var start = _objects.Count;
            _suppress++;
            try
            {
                Guard(_scenes[index].build);
                foreach (var go in _objects.Skip(start).ToArray())
                    if (!go._destroyed && go.transform._parent == null && !go._asset && !go._deserialized) Fill(go);
            }
            finally { _suppress--; }
            if (_suppress == 0) AwakenAll(_objects.Skip(start).Where(go => !go._destroyed).ToList());
            op?.Complete();
        }
    }
}
