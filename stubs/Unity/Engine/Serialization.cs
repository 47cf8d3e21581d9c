// Stand-in for Unity's serializer: scene/prefab deserialisation (filling empty serialized fields) and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Nesting of serialized custom classes stops at 8 levels here, while Unity's serializer
        /// allows a depth of 10.
        /// </summary>
        const int MaxDepth = 8;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>();
        static readonly HashSet<string> _stubAssemblies = new HashSet<string> { "UnityEngine", "Plugins", "Zenject" };

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && IsSerializable(f.FieldType))
                        list.Add(f);
            return _fields[type] = list.ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        static bool IsElement(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsCustom(t);

        static bool IsCustom(Type t) =>
            !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum && !t.IsArray && !t.IsGenericTypeDefinition
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && ((t.Attributes & TypeAttributes.Serializable) != 0 || (t.IsValueType && t.Assembly == typeof(Object).Assembly))
            && !(t.Namespace ?? "").StartsWith("System");

        static bool HasReferenceFields(Type t) => SerializedFields(t).Any(f => !f.FieldType.IsValueType || HasReferenceFields(f.FieldType));

        // ---------------------------------------------------------------- deserialisation

        class FillPass { public bool asset; public readonly HashSet<GameObject> done = new HashSet<GameObject>(); }

        public static void Deserialize(GameObject root)
        {
            _suppress++;
            try { Fill(root); } finally { _suppress--; }
            if (_suppress == 0 && root.activeInHierarchy) ActivateTree(root);
        }

        static void Fill(GameObject root)
        {
            root._deserialized = true;
            FillTree(root, new FillPass { asset = root.isAsset }, 0);
        }

        static void FillTree(GameObject go, FillPass pass, int depth)
        {
            if (!pass.done.Add(go)) return;
            foreach (var c in go._components.ToArray()) FillObject(c, go, pass, depth, 0);
            foreach (var child in go.transform._children.ToArray()) FillTree(child.gameObject, pass, depth);
        }

        static void FillObject(object target, GameObject owner, FillPass pass, int depth, int nest)
        {
            var fields = SerializedFields(target.GetType());
            foreach (var f in fields)
            {
                var value = f.GetValue(target);
                if (value == null)
                {
                    // A null field gets a newly made value here, while Unity leaves an unassigned
                    // object reference null.
                    value = Make(f, fields, owner, pass, depth, nest);
                    if (value != null) f.SetValue(target, value);
                }
                else if (nest < MaxDepth && !(value is Object) && IsCustom(f.FieldType) && (!f.FieldType.IsValueType || HasReferenceFields(f.FieldType)))
                {
                    FillObject(value, owner, pass, depth, nest + 1);
                    if (f.FieldType.IsValueType) f.SetValue(target, value);
                }
            }
        }

        static object Make(FieldInfo f, FieldInfo[] siblings, GameObject owner, FillPass pass, int depth, int nest)
        {
            var type = f.FieldType;
            var name = f.Name.StartsWith("<") && f.Name.Contains(">k__") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (IsList(type)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null) return null;
                var componentType = type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type) ? null : Concrete(type);
                if (componentType == null && type != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(type)) return null;
                var lower = name.ToLowerInvariant();
                // A null GameObject or component field whose name contains "prefab" or "template"
                // gets a new asset object here, where Unity would leave the field empty.
                if (lower.Contains("prefab") || lower.Contains("template"))
                {
                    var asset = MakeAsset(new GameObject(name));
                    return Pick(asset, componentType == null ? null : asset.AddComponent(componentType), type);
                }
                // Outside asset trees, a null MonoBehaviour field is filled with an object of that
                // type already in the scene. This only happens when the type is not from the
                // UnityEngine, Plugins or Zenject assemblies and no sibling field has the same
                // type. Unity never links references this way.
                if (!pass.asset && typeof(MonoBehaviour).IsAssignableFrom(type) && !_stubAssemblies.Contains(type.Assembly.GetName().Name)
                    && siblings.Count(s => s.FieldType == type) == 1 && FindAll(type, false).FirstOrDefault() is Object existing)
                    return existing;
                if (depth >= MaxDepth) return null;
                // A null GameObject, Transform or component field gets a new child object named
                // after the field, with any auto-property backing-field name cut down to the
                // property name. The child gets the field's type, or for an abstract type the
                // nearest concrete subtype with a parameterless constructor, and is filled in
                // turn. Unity would leave the reference null.
                var child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                var component = componentType == null ? null : child.AddComponent(componentType);
                FillTree(child, pass, depth + 1);
                return Pick(child, component, type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                // A null ScriptableObject field gets a fresh instance here, filled and sent Awake
                // and OnEnable, while Unity leaves the field null.
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                if (nest < MaxDepth) FillObject(so, null, pass, depth, nest + 1);
                Message(so, "Awake");
                Message(so, "OnEnable");
                return so;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type == typeof(Object) || type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                // Any other null Object field gets a blank instance named after the field, if the
                // type has a parameterless constructor, where Unity leaves it null.
                var blank = (Object)Activator.CreateInstance(type, true);
                blank.name = name;
                return blank;
            }
            if (IsCustom(type) && !type.IsValueType && nest < MaxDepth
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var value = Activator.CreateInstance(type, true);
                FillObject(value, owner, pass, depth, nest + 1);
                return value;
            }
            return null;
        }

        static Object Pick(GameObject go, Component component, Type type) =>
            type == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(type) ? go.transform : (Object)component;

        static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            if (_concrete.TryGetValue(type, out var found)) return found;
            int Distance(Type t) { var d = 0; for (; t != type; t = t.BaseType) d++; return d; }
            Type[] types;
            try { types = type.Assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            found = types.Where(t => !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t)
                                     && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                .OrderBy(Distance).ThenBy(t => t.Name, StringComparer.Ordinal).FirstOrDefault();
            return _concrete[type] = found;
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var assetRoot = source.transform.root.gameObject;
            if (assetRoot._asset && !assetRoot._deserialized) Deserialize(assetRoot);
            GameObject clone;
            _suppress++;
            try
            {
                clone = CloneTree(source, map);
                clone._name = source._name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
                clone.transform.SetParent(parent, false);
                if (worldPositionStays) clone.transform.position = source.transform.position;
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { _suppress--; }
            if (_suppress == 0 && clone.activeInHierarchy) ActivateTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source._name) { _activeSelf = source._activeSelf, _deserialized = true };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyFrom(source.transform);
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                Track(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform._children)
            {
                var cloned = CloneTree(child.gameObject, map);
                cloned.transform._parent = go.transform;
                go.transform._children.Add(cloned.transform);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int nest)
        {
            foreach (var f in SerializedFields(source.GetType())) f.SetValue(target, CloneValue(f.GetValue(source), map, nest));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int nest)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) newArray.SetValue(CloneValue(array.GetValue(i), map, nest), i);
                    return newArray;
            }
            var type = value.GetType();
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CloneValue(item, map, nest));
                return list;
            }
            if (!IsCustom(type) || (type.IsValueType && !HasReferenceFields(type))) return value;
            if (nest >= MaxDepth) return null;
            object copy;
            try { copy = Activator.CreateInstance(type, true); } catch (MissingMethodException) { return null; }
            CopyFields(value, copy, map, nest + 1);
            return copy;
        }
    }
}
