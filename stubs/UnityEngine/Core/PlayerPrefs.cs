// Stand-in for PlayerPrefs (UnityEngine): string prefs in a JSON file (host: PlayerPrefs.FilePath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class PlayerPrefs
{
    sealed class Store
    {
        public Dictionary<string, string> s { get; set; } = new Dictionary<string, string>();
    }

    static string path;
    static Store store;

    // Setting it reads that file (an empty store if it does not exist).
    public static string FilePath
    {
        get => path ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Relay", "playerprefs.json");
        set { path = value; store = null; }
    }

    static Store Data => store ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();

    public static string GetString(string key, string defaultValue = "") => Data.s.TryGetValue(key, out var v) ? v : defaultValue;

    /// <summary>
    /// Writes the file on every call in this stub, unlike Unity, which holds changes in memory
    /// until PlayerPrefs.Save or quit.
    /// </summary>
    public static void SetString(string key, string value) { DeleteKey(key); Data.s[key] = value; Save(); }

    public static void DeleteKey(string key)
    {
        if (Data.s.Remove(key)) Save();
    }
    public static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
    }
}
