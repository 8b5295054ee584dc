// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): a plain .NET replacement, not Unity's
// code. Values live in a text file (HostLoop.PlayerPrefsPath); every change is written at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// The default store is a text file beside the program, where Unity uses a per-platform
        /// store such as the registry on Windows or a plist on macOS.
        /// </summary>
        static string s_Path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, object> s_Values;

        internal static string path
        {
            get { return s_Path; }
            // Changing the path drops the cached values, so the next read loads them from the new
            // file; Unity's PlayerPrefs has no settable location.
            set { s_Path = value; s_Values = null; }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) s_Values = Read();
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        // File format: one entry a line, "kind<TAB>key<TAB>value" with kind i, f or s; tabs,
        // newlines and backslashes in keys and strings are escaped.
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
                    : kv.Value is int ? ((int)kv.Value).ToString(CultureInfo.InvariantCulture) : Escape((string)kv.Value);
                sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(val).Append('\n');
            }
            string dir = Path.GetDirectoryName(s_Path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(s_Path, sb.ToString());
        }

        static Dictionary<string, object> Read()
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            if (!File.Exists(s_Path)) return d;
            foreach (string line in File.ReadAllLines(s_Path))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[1]);
                if (p[0] == "i") d[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                else if (p[0] == "f") d[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                else d[key] = Unescape(p[2]);
            }
            return d;
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
