// Stands in for Easy Save 3's ES3Writer: collects keys and, on Save, writes them as the whole file (replacing it).
using System;
using Newtonsoft.Json.Linq;

public class ES3Writer : IDisposable
{
    private readonly ES3Settings settings;
    private readonly JObject root = new JObject();

    private ES3Writer(ES3Settings settings) { this.settings = settings; }

    public static ES3Writer Create(ES3Settings settings) { return new ES3Writer(settings); }

    public void Write<T>(string key, T value) { root[key] = ES3Json.ToToken(value, typeof(T)); }

    public void Save()
    {
        lock (ES3Json.FileLock) { ES3Json.WriteRoot(settings.FullPath, root); }
    }

    public void Dispose() { }
}
