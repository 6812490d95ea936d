// Stands in for Easy Save 3's ES3 class: key/value saving to JSON files under Application.persistentDataPath.
// A file is one JSON object, {"key": value, ...}; values are written by ES3Json (Newtonsoft with ES3's member rules).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

public static class ES3
{
    /// <summary>
    /// Only File here; Easy Save 3's Location enum also offers other storage such as PlayerPrefs
    /// and Cache.
    /// </summary>
    public enum Location { File }

    public static void Save<T>(string key, T value) { Save(key, value, new ES3Settings()); }
    public static void Save<T>(string key, T value, string filePath) { Save(key, value, new ES3Settings(filePath)); }
    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        lock (ES3Json.FileLock)
        {
            JObject root = ES3Json.ReadRoot(settings.FullPath) ?? new JObject();
            // The value is stored directly under its key, unlike Easy Save 3, whose files wrap
            // each entry as an object with "__type" and "value" members, so files written here and
            // by the real plugin do not share a layout.
            root[key] = ES3Json.ToToken(value, typeof(T));
            ES3Json.WriteRoot(settings.FullPath, root);
        }
    }

    public static T Load<T>(string key) { return Load<T>(key, new ES3Settings()); }
    public static T Load<T>(string key, string filePath) { return Load<T>(key, new ES3Settings(filePath)); }
    public static T Load<T>(string key, ES3Settings settings)
    {
        return (T)ES3Json.FromToken(Find(key, settings), typeof(T));
    }

    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        JToken token = ES3Json.ReadRoot(new ES3Settings(filePath).FullPath)?[key];
        return token == null ? defaultValue : (T)ES3Json.FromToken(token, typeof(T));
    }

    public static string LoadString(string key, string defaultValue) { return Load<string>(key, new ES3Settings().path, defaultValue); }

    public static void LoadInto<T>(string key, string filePath, T obj) where T : class { LoadInto(key, obj, new ES3Settings(filePath)); }
    public static void LoadInto<T>(string key, T obj, ES3Settings settings) where T : class
    {
        ES3Json.Populate(Find(key, settings), obj);
    }

    public static bool KeyExists(string key) { return KeyExists(key, new ES3Settings()); }
    public static bool KeyExists(string key, string filePath) { return KeyExists(key, new ES3Settings(filePath)); }
    public static bool KeyExists(string key, ES3Settings settings)
    {
        JObject root = ES3Json.ReadRoot(settings.FullPath);
        return root != null && root.ContainsKey(key);
    }

    public static bool FileExists(string filePath) { return File.Exists(new ES3Settings(filePath).FullPath); }

    public static void DeleteFile(string filePath)
    {
        lock (ES3Json.FileLock) { File.Delete(new ES3Settings(filePath).FullPath); }
    }

    public static void DeleteKey(string key, string filePath)
    {
        string path = new ES3Settings(filePath).FullPath;
        lock (ES3Json.FileLock)
        {
            JObject root = ES3Json.ReadRoot(path);
            if (root != null && root.Remove(key)) ES3Json.WriteRoot(path, root);
        }
    }

    private static JToken Find(string key, ES3Settings settings)
    {
        string path = settings.FullPath;
        JObject root = ES3Json.ReadRoot(path);
        if (root == null) throw new FileNotFoundException("File \"" + path + "\" could not be found.", path);
        JToken token = root[key];
        if (token == null) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + path + "\".");
        return token;
    }
}
