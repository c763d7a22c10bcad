// Stand-in for part of Unity: Resources and TextAsset. Loads the game's files copied next to the
// assemblies, from any folder named Resources there: .xml/.txt/.bytes/.json as TextAsset, NAME.prefab (a JSON
// description, below) as an inactive template GameObject, NAME.mat (a blank placeholder file: art is not shipped)
// as a plain Material of that name, NAME.wav (a blank placeholder too) as a silent AudioClip of that name. Anything else
// is absent: null.
//
// Prefab form: { "name": "_GameShouter",
//                "components": [ { "type": "GameShouter" },
//                                { "type": "UnityEngine.UI.Text", "fields": { "text": "" } } ],
//                "children": [ { "name": "Text", ... } ] }
// "active" (false: saved inactive), "tag", "components", "fields" and "children" are optional; a field value is a string, number, bool or
// an enum value's name, [x, y, z] for a Vector3, a list of values for an array or List, or { "ref": "Child/Path" } for an object of
// the same prefab named by its path from the prefab root ("" the root; that GameObject, or its component of the field's type), set on a
// field or property of that name (public or not); { "res": "Sounds/Name" } names a resource by its path (Resources.Load of it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }

        public byte[] bytes { get { return m_Bytes; } }
    }

    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".xml", ".txt", ".bytes", ".json" };
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        private static string[] s_Roots;

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!s_Loaded.TryGetValue(path, out Object asset) || Object.IsNull(asset))
            {
                asset = LoadFile(path);
                s_Loaded[path] = asset;
            }
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return prefab.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>Every folder named Resources under the assemblies' folder, as in Unity.</summary>
        private static string[] Roots
        {
            get
            {
                if (s_Roots == null)
                    s_Roots = Directory.GetDirectories(AppContext.BaseDirectory, "Resources", SearchOption.AllDirectories);
                return s_Roots;
            }
        }

        private static Object LoadFile(string path)
        {
            foreach (string root in Roots)
            {
                string file = Path.Combine(root, path);
                if (File.Exists(file + ".prefab"))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".prefab")))
                    {
                        var fieldSets = new List<(Component, JsonElement)>();
                        GameObject prefab = BuildPrefab(doc.RootElement, null, fieldSets);
                        // Fields once the whole prefab is built: a ref may name any object of it.
                        foreach ((Component c, JsonElement fields) in fieldSets)
                            foreach (JsonProperty field in fields.EnumerateObject())
                                SetMember(c, field.Name, field.Value, prefab);
                        return prefab;
                    }
                }
                if (File.Exists(file + ".mat"))
                    return new Material(Shader.Find("Standard")) { name = Path.GetFileName(path) };
                if (File.Exists(file + ".wav"))
                    return new AudioClip { name = Path.GetFileName(path) };
                foreach (string ext in s_TextExtensions)
                    if (File.Exists(file + ext))
                        return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file + ext));
            }
            return null;
        }

        private static GameObject BuildPrefab(JsonElement desc, Transform parent, List<(Component, JsonElement)> fieldSets)
        {
            var go = new GameObject(desc.GetProperty("name").GetString(), parent == null);
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            if (desc.TryGetProperty("active", out JsonElement active))
                go.m_ActiveSelf = active.GetBoolean();
            if (desc.TryGetProperty("tag", out JsonElement tag))
                go.tag = tag.GetString();
            if (desc.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement cdesc in components.EnumerateArray())
                {
                    string typeName = cdesc.GetProperty("type").GetString();
                    Type type = FindComponentType(typeName) ?? throw new ArgumentException("prefab " + go.name + ": no component type " + typeName);
                    Component c = go.AddComponent(type);
                    if (cdesc.TryGetProperty("fields", out JsonElement fields))
                        fieldSets.Add((c, fields));
                }
            }
            if (desc.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray())
                    BuildPrefab(child, go.transform, fieldSets);
            return go;
        }

        private static Type FindComponentType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                    if ((t.FullName == name || t.Name == name && t.Namespace == null) && typeof(Component).IsAssignableFrom(t))
                        return t;
            }
            return null;
        }

        private static void SetMember(Component target, string name, JsonElement value, GameObject prefab)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, Convert(value, field.FieldType, prefab));
                    return;
                }
                PropertyInfo prop = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Convert(value, prop.PropertyType, prefab));
                    return;
                }
            }
            throw new ArgumentException("prefab: " + target.GetType().Name + " has no field " + name);
        }

        private static object Convert(JsonElement value, Type type, GameObject prefab)
        {
            if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty("res", out JsonElement res))
                return Load(res.GetString(), type);
            if (value.ValueKind == JsonValueKind.Object)
            {
                string path = value.GetProperty("ref").GetString();
                GameObject go = path.Length == 0 ? prefab : prefab.transform.Find(path)?.gameObject ?? throw new ArgumentException("prefab " + prefab.name + ": no object " + path);
                return type.IsInstanceOfType(go) ? go : go.GetComponent(type) ?? throw new ArgumentException("prefab " + prefab.name + ": " + path + " has no " + type.Name);
            }
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), value.GetArrayLength());
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Convert(value[i], type.GetElementType(), prefab), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray())
                    list.Add(Convert(item, type.GetGenericArguments()[0], prefab));
                return list;
            }
            if (type.IsEnum)
                return Enum.Parse(type, value.GetString());
            if (type == typeof(string))
                return value.GetString();
            if (type == typeof(bool))
                return value.GetBoolean();
            if (type == typeof(Vector3))
                return new Vector3(value[0].GetSingle(), value[1].GetSingle(), value[2].GetSingle());
            return System.Convert.ChangeType(value.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
        }

        //------------------------------------------------------------------------------------

        /// <summary>All objects of the type, inactive ones and loaded prefabs included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = EngineLoop.FindObjects(type, true);
            var result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }

        /// <summary>Nothing to unload here.</summary>
        public static void UnloadUnusedAssets() { }

        internal static void Reset() { s_Loaded.Clear(); }
    }
}
