// Stand-in for Easy Save 2: ES2.
// This is a stand-in written for the plain .NET build. A path "file?tag=name" names a tagged
// value in a file; each file is kept as JSON (tag to value) in a SaveData folder beside the
// PlayerPrefs file (UnityEngine.HostLoop.PlayerPrefsPath, by default beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public static class ES2
{
    static string Folder
    {
        get
        {
            string prefs = Path.GetFullPath(UnityEngine.HostLoop.PlayerPrefsPath);
            return Path.Combine(Path.GetDirectoryName(prefs), "SaveData");
        }
    }

    public static bool Exists(string path)
    {
        string file, tag;
        Split(path, out file, out tag);
        Dictionary<string, JsonElement> tags = Read(file);
        return tags != null && (tag == null || tags.ContainsKey(tag));
    }

    public static void Save<T>(T[] data, string path, ES2Settings settings)
    {
        string file, tag;
        Split(path, out file, out tag);
        Dictionary<string, JsonElement> tags = Read(file) ?? new Dictionary<string, JsonElement>();
        tags[tag ?? ""] = JsonSerializer.SerializeToElement(data);
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, file), JsonSerializer.Serialize(tags));
    }

    public static T[] LoadArray<T>(string path, ES2Settings settings)
    {
        string file, tag;
        Split(path, out file, out tag);
        Dictionary<string, JsonElement> tags = Read(file);
        JsonElement value;
        if (tags == null || !tags.TryGetValue(tag ?? "", out value)) {
            throw new InvalidOperationException("ES2: nothing saved at " + path);
        }
        return value.Deserialize<T[]>();
    }

    static void Split(string path, out string file, out string tag)
    {
        tag = null;
        int q = path.IndexOf('?');
        file = q < 0 ? path : path.Substring(0, q);
        if (q < 0) return;
        foreach (string part in path.Substring(q + 1).Split('&')) {
            if (part.StartsWith("tag=")) tag = part.Substring(4);
        }
    }

    static Dictionary<string, JsonElement> Read(string file)
    {
        string full = Path.Combine(Folder, file);
        if (!File.Exists(full)) return null;
        return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(full));
    }
}
