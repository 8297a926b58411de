// Stand-in for PlayerPrefs (UnityEngine): string/int/float prefs in a JSON file (host: PlayerPrefs.FilePath).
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
        public Dictionary<string, int> i { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, float> f { get; set; } = new Dictionary<string, float>();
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
    public static int GetInt(string key, int defaultValue = 0) => Data.i.TryGetValue(key, out var v) ? v : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) => Data.f.TryGetValue(key, out var v) ? v : defaultValue;
    public static bool HasKey(string key) => Data.s.ContainsKey(key) || Data.i.ContainsKey(key) || Data.f.ContainsKey(key);

    public static void SetString(string key, string value) { DeleteKey(key); Data.s[key] = value; Save(); }
    public static void SetInt(string key, int value) { DeleteKey(key); Data.i[key] = value; Save(); }
    public static void SetFloat(string key, float value) { DeleteKey(key); Data.f[key] = value; Save(); }

    public static void DeleteKey(string key)
    {
        if (Data.s.Remove(key) | Data.i.Remove(key) | Data.f.Remove(key)) Save();
    }
    public static void DeleteAll()
    {
        store = new Store();
        Save();
    }
    public static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
    }
}
