// Stand-in for Zenject (Extenject): the DI container (bindings, constructor and [Inject] method injection, prefabs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute { }

    internal class Binding
    {
        public readonly List<Type> contracts = new List<Type>();
        public Type concrete;
        public object instance;
        public bool hasInstance, single, newGameObject;
        public object singleton;
    }

    public class DiContainer
    {
        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, List<MethodInfo>> InjectMethodsCache = new Dictionary<Type, List<MethodInfo>>();
        static readonly ConditionalWeakTable<object, object> Injected = new ConditionalWeakTable<object, object>();

        readonly DiContainer _parent;
        readonly List<Binding> _bindings = new List<Binding>();
        readonly HashSet<Binding> _building = new HashSet<Binding>();

        public DiContainer() : this(null) { }

        public DiContainer(DiContainer parent)
        {
            _parent = parent;
            BindInstance(this);
        }

        public Transform DefaultParent { get; set; }

        Binding AddBinding(Type contract)
        {
            var binding = new Binding { concrete = contract };
            binding.contracts.Add(contract);
            _bindings.Add(binding);
            return binding;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => new ConcreteIdBinderGeneric<TContract>(AddBinding(typeof(TContract)));

        public FromBinder BindInterfacesAndSelfTo<T>()
        {
            var binding = AddBinding(typeof(T));
            binding.contracts.AddRange(typeof(T).GetInterfaces());
            return new FromBinder(binding);
        }

        public FromBinder BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        public void BindInstances(params object[] objects)
        {
            foreach (var instance in objects)
            {
                var binding = AddBinding((instance ?? throw new ZenjectException("BindInstances: null instance")).GetType());
                new FromBinder(binding).FromInstance(instance);
            }
        }

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        public object Resolve(Type type) => Resolve(type, null);

        object Resolve(Type type, Type whileBuilding)
        {
            if (TryResolve(type, out var value)) return value;
            throw new ZenjectException($"Unable to resolve '{type.FullName}'" +
                (whileBuilding != null ? $" while building object with type '{whileBuilding.FullName}'" : ""));
        }

        bool TryResolve(Type type, out object value)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                var element = type.GetGenericArguments()[0];
                for (var c = this; c != null; c = c._parent)
                    foreach (var b in c._bindings.Where(b => b.contracts.Contains(element)).ToList())
                        list.Add(c.Provide(b));
                value = list;
                return true;
            }
            for (var c = this; c != null; c = c._parent)
            {
                var matches = c._bindings.Where(b => b.contracts.Contains(type)).ToList();
                if (matches.Count > 1) throw new ZenjectException($"Found multiple matches when only one was expected for type '{type.FullName}'");
                if (matches.Count == 1)
                {
                    value = c.Provide(matches[0]);
                    return true;
                }
            }
            value = null;
            return false;
        }

        object Provide(Binding b)
        {
            if (b.hasInstance) return b.instance;
            if (b.single && b.singleton != null) return b.singleton;
            if (!_building.Add(b)) throw new ZenjectException($"Circular dependency detected while building '{b.concrete.FullName}'");
            try
            {
                object obj;
                if (b.newGameObject)
                {
                    var go = new GameObject(b.concrete.Name);
                    go.SetActive(false);
                    if (DefaultParent) go.transform.SetParent(DefaultParent, false);
                    obj = go.AddComponent(b.concrete);
                    if (b.single) b.singleton = obj;
                    Inject(obj);
                    go.SetActive(true);
                }
                else
                {
                    obj = Construct(b.concrete);
                    if (b.single) b.singleton = obj;
                    Inject(obj);
                }
                return obj;
            }
            finally
            {
                _building.Remove(b);
            }
        }

        object Construct(Type type)
        {
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type))
                throw new ZenjectException($"Cannot construct '{type.FullName}': bind it To<> a class (or FromNewComponentOnNewGameObject for a component)");
            // An [Inject] attribute on a constructor is never looked at here: public constructors
            // come first, then the one with the most parameters. Zenject uses the constructor
            // marked [Inject] when there is one.
            var ctor = type.GetConstructors(AllInstance).OrderByDescending(c => c.IsPublic)
                .ThenByDescending(c => c.GetParameters().Length).First();
            var args = ctor.GetParameters().Select(p => ResolveParameter(p, type)).ToArray();
            return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        object ResolveParameter(ParameterInfo p, Type owner)
        {
            if (p.HasDefaultValue && !TryResolve(p.ParameterType, out var value)) return p.DefaultValue;
            return Resolve(p.ParameterType, owner);
        }

        static List<MethodInfo> InjectMethods(Type type)
        {
            if (InjectMethodsCache.TryGetValue(type, out var methods)) return methods;
            methods = type.BaseType != null ? new List<MethodInfo>(InjectMethods(type.BaseType)) : new List<MethodInfo>();
            foreach (var m in type.GetMethods(AllInstance | BindingFlags.DeclaredOnly))
            {
                if (!m.IsDefined(typeof(InjectAttribute), false)) continue;
                var i = methods.FindIndex(x => x.GetBaseDefinition() == m.GetBaseDefinition());
                if (i >= 0) methods[i] = m; else methods.Add(m);
            }
            return InjectMethodsCache[type] = methods;
        }

        public void Inject(object injectable)
        {
            Injected.AddOrUpdate(injectable, null);
            // Only [Inject] methods are called. Fields and properties marked [Inject] stay unset,
            // although the attribute allows them and Zenject fills them before calling inject
            // methods.
            foreach (var m in InjectMethods(injectable.GetType()))
            {
                var args = m.GetParameters().Select(p => ResolveParameter(p, injectable.GetType())).ToArray();
                m.Invoke(injectable, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        internal static bool IsInjected(object obj) => Injected.TryGetValue(obj, out _);

        internal static List<MonoBehaviour> MonoBehavioursUnder(GameObject gameObject, List<MonoBehaviour> result = null)
        {
            result ??= new List<MonoBehaviour>();
            var transform = gameObject.transform;
            for (var i = 0; i < transform.childCount; i++) MonoBehavioursUnder(transform.GetChild(i).gameObject, result);
            result.AddRange(gameObject.GetComponents<MonoBehaviour>());
            return result;
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in MonoBehavioursUnder(gameObject)) Inject(behaviour);
        }

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform = null)
        {
            var source = prefab as GameObject ?? ((Component)prefab).gameObject;
            var wasActive = source.activeSelf;
            GameObject clone;
            if (wasActive) source.SetActive(false);
            try
            {
                clone = Object.Instantiate(source, parentTransform, false);
            }
            finally
            {
                if (wasActive) source.SetActive(true);
            }
            InjectGameObject(clone);
            if (wasActive) clone.SetActive(true);
            return clone;
        }

        public TContract InstantiateComponent<TContract>(GameObject gameObject) where TContract : Component
        {
            var component = gameObject.AddComponent<TContract>();
            Inject(component);
            return component;
        }
    }

    public class FromBinder
    {
        internal readonly Binding binding;

        internal FromBinder(Binding binding) => this.binding = binding;

        public FromBinder FromNewComponentOnNewGameObject()
        {
            binding.newGameObject = true;
            return this;
        }

        public FromBinder FromInstance(object instance)
        {
            binding.instance = instance;
            binding.hasInstance = true;
            return this;
        }

        public FromBinder AsSingle()
        {
            binding.single = true;
            return this;
        }

        public FromBinder AsTransient()
        {
            binding.single = false;
            return this;
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : FromBinder
    {
        internal ConcreteIdBinderGeneric(Binding binding) : base(binding) { }

        public FromBinder To<TConcrete>() where TConcrete : TContract
        {
            binding.concrete = typeof(TConcrete);
            return this;
        }
    }
}
