// Stand-in for part of Unity: GameObject (components, active state, tag, layer, lookup, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Cylinder = 2, Cube = 3 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsTemplate;   // a prefab loaded by Resources: never in the scene
        private Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isTemplate)
        {
            this.name = name;
            m_IsTemplate = isTemplate;
            tag = "Untagged";
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.s_GameObjects.Add(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>A plain object of that shape: a renderer and a collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube)
                go.AddComponent<BoxCollider>();
            else
                go.AddComponent<CapsuleCollider>();
            return go;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public string tag { get; set; }

        public int layer { get; set; }

        //------------------------------------------------------------------------------------
        // Active state

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsTemplate || !m_ActiveSelf)
                    return false;
                Transform parent = m_Transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value && !m_Destroyed)
                ChangeHierarchy(() => m_ActiveSelf = value);
        }

        /// <summary>Makes a change to the object's state or place and sends OnEnable/OnDisable (and
        /// Awake, the first time) to the behaviours of the objects it activated or deactivated.</summary>
        internal void ChangeHierarchy(Action change)
        {
            var before = HierarchyOf(this).FindAll(go => go.activeInHierarchy);
            change();
            foreach (GameObject go in HierarchyOf(this))
            {
                bool active = go.activeInHierarchy;
                if (before.Contains(go) == active)
                    continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        if (active)
                            mb.EngineActivate();
                        else
                            mb.EngineDeactivate();
                    }
                }
            }
        }

        /// <summary>The object and all its descendants, parents first.</summary>
        internal static List<GameObject> HierarchyOf(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.m_Children)
                    list.Add(child.gameObject);
            return list;
        }

        //------------------------------------------------------------------------------------
        // Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineClone.InitSerializedCollections(c);
            if (c is MonoBehaviour mb && activeInHierarchy && (!EngineHost.EditMode || componentType.IsDefined(typeof(ExecuteInEditMode), false)))
                mb.EngineActivate();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>() { return FindIn(new List<GameObject> { this }, typeof(T), true).ConvertAll(c => (T)(object)c).ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return FindIn(HierarchyOf(this), typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<Component> found = FindIn(HierarchyOf(this), typeof(T), false);
            return found.Count > 0 ? (T)(object)found[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(typeof(T));
                    if (c != null)
                        return (T)(object)c;
                }
            return default(T);
        }

        internal static List<Component> FindIn(List<GameObject> objects, Type type, bool includeInactive)
        {
            var found = new List<Component>();
            foreach (GameObject go in objects)
                if (includeInactive || go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                            found.Add(c);
            return found;
        }

        //------------------------------------------------------------------------------------
        // Messages

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!EngineMessages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in HierarchyOf(this))
                if (go.activeInHierarchy)
                    received |= EngineMessages.Send(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        //------------------------------------------------------------------------------------
        // Finding

        /// <summary>An active object by name, or by "/"-separated path ("/" first: from a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool fromRoot = parts.Length > 1 && parts[0].Length == 0;
            foreach (GameObject go in EngineLoop.s_GameObjects.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= (fromRoot ? 1 : 0); i--)
                {
                    t = t.parent;
                    if (t == null || t.gameObject.name != parts[i])
                        break;
                }
                if (i < (fromRoot ? 1 : 0) && (!fromRoot || t.parent == null))
                    return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.s_GameObjects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }
}
