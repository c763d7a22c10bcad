// Stand-in for part of Unity: PlayerPrefs, kept in the file PlayerPrefs.txt of the data folder
// (one "key<TAB>value" a line), read when first used and written by Save (and on quit).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> s_Values;

        private static string FilePath { get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.LastIndexOf('\t');
                            if (tab > 0 && int.TryParse(line.Substring(tab + 1), out int value))
                                s_Values[line.Substring(0, tab)] = value;
                        }
                    }
                }
                return s_Values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (s_Values == null)
                return;
            var lines = new List<string>();
            foreach (var pair in s_Values)
                lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>Forgets the values in memory (the file stays).</summary>
        internal static void Reset() { s_Values = null; }
    }
}
