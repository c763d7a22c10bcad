// Stand-in for part of Unity: Object, the base of everything the engine owns (identity, names,
// destroyed-is-null, Destroy/Instantiate/Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        NotEditable = 8,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int s_NextId;

        private int m_InstanceId = ++s_NextId;
        private string m_Name = "";
        internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        public int GetInstanceID() { return m_InstanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

        public override int GetHashCode() { return m_InstanceId; }

        /// <summary>A shallow copy with its own identity (Instantiate of a plain asset).</summary>
        internal Object EngineCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            return copy;
        }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        //------------------------------------------------------------------------------------
        // Destruction

        /// <summary>Destroys the object at the end of the frame (or t seconds later).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
                EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        //------------------------------------------------------------------------------------
        // Cloning

        public static Object Instantiate(Object original)
        {
            return EngineClone.Clone(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = EngineClone.Clone(original);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineClone.Clone(original);
        }

        //------------------------------------------------------------------------------------
        // Finding

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Active scene objects (and their components) of the type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = EngineLoop.FindObjects(type, false);
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }

    //========================================================================================

    /// <summary>Instantiate: copies a GameObject hierarchy with its components and their field values
    /// (references inside the copied hierarchy point to the copies), then wakes the copies.</summary>
    internal static class EngineClone
    {
        private const BindingFlags c_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return original.EngineCopy();
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyObjects(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                    InitSerializedCollections((Component)pair.Value);
                }
            foreach (GameObject go in GameObject.HierarchyOf(root))
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is MonoBehaviour mb && !mb.m_Destroyed && !mb.m_Awoken && go.activeInHierarchy)
                            mb.EngineActivate();
            return map[original];
        }

        private static GameObject CopyObjects(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name) { tag = from.tag, layer = from.layer };
            to.m_ActiveSelf = from.m_ActiveSelf;
            map[from] = to;
            map[from.transform] = to.transform;
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            to.transform.localScale = from.transform.localScale;
            if (parent != null)
            {
                to.transform.m_Parent = parent;
                parent.m_Children.Add(to.transform);
            }
            foreach (Component c in from.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = to;
                to.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.transform.m_Children)
                CopyObjects(child.gameObject, to.transform, map);
            return to;
        }

        /// <summary>As Unity deserializes a behaviour: its serialized strings, arrays and Lists (public or [SerializeField],
        /// of serializable elements) are empty, never null.</summary>
        public static void InitSerializedCollections(Component c)
        {
            if (!(c is MonoBehaviour))
                return;
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(c_Fields))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsNotSerialized || f.GetValue(c) != null)
                        continue;
                    if (f.FieldType == typeof(string))
                    {
                        f.SetValue(c, string.Empty);
                        continue;
                    }
                    bool isList = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                    Type element = f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1 ? f.FieldType.GetElementType() : isList ? f.FieldType.GetGenericArguments()[0] : null;
                    if (element == null || !(element.IsValueType || element.IsSerializable || typeof(Object).IsAssignableFrom(element)))
                        continue;
                    f.SetValue(c, isList ? Activator.CreateInstance(f.FieldType) : Array.CreateInstance(element, 0));
                }
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclaredFields(t, from, to, map, 0);
            if (from is Behaviour b)
                ((Behaviour)to).m_Enabled = b.m_Enabled;
        }

        private static void CopyDeclaredFields(Type t, object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in t.GetFields(c_Fields))
                if (Copyable(f.FieldType))
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        /// <summary>What Unity would serialize: values, strings, Objects, arrays and Lists, the game's own classes
        /// (other library types such as dictionaries and delegates keep the copy's own value).</summary>
        private static bool Copyable(Type type)
        {
            if (type.IsArray)
                return Copyable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Copyable(type.GetGenericArguments()[0]);
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.Namespace == null || !type.Namespace.StartsWith("System")) && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < newArray.Length; i++)
                            newArray.SetValue(CopyValue(newArray.GetValue(i), map, depth), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(CopyValue(item, map, depth));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsValueType || depth >= 7)
                return value;
            object copy = s_MemberwiseClone.Invoke(value, null);
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                CopyDeclaredFields(t, value, copy, map, depth + 1);
            return copy;
        }

        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
