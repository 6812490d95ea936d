// Stands in for Easy Save 3's ES3Settings: which file a call reads or writes (relative paths sit under persistentDataPath).
using System.IO;
using UnityEngine;

public class ES3Settings
{
    public string path = "SaveFile.es3";

    public ES3Settings() { }
    public ES3Settings(string path) { this.path = path; }
    public ES3Settings(string path, ES3.Location location) { this.path = path; }

    public string FullPath { get { return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path); } }
}
