/*
 * Reads, writes and deep-copies paper book data through one shared set of Newtonsoft settings.
 * ParseBook turns JSON text into a book and runs Normalize on it. It logs and returns null when
 * the text is empty or can't be parsed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Serializer settings and helpers shared by paper books.
/// </summary>
public static class PaperJson
{
    /// <summary>
    /// Indented output that leaves out default and null values, and ignores
    /// members it doesn't know.
    /// </summary>
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        Formatting = Formatting.Indented,
        DefaultValueHandling = DefaultValueHandling.Ignore,
        NullValueHandling = NullValueHandling.Ignore,
        MissingMemberHandling = MissingMemberHandling.Ignore
    };

    public static string Serialize(object value)
    {
        return JsonConvert.SerializeObject(value, Settings);
    }

    public static T Deserialize<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json, Settings);
    }

    public static T Clone<T>(T value)
    {
        // The deep copy is a JSON round trip. Null values are left out of the text, so a null list
        // in the source comes back as its field initializer's empty list.
        return Deserialize<T>(Serialize(value));
    }

    public static PaperBookData ParseBook(string json, string sourceName)
    {
        try
        {
            PaperBookData book = Deserialize<PaperBookData>(json);
            // JSON text of "null" deserializes to null rather than throwing.
            if (book == null)
            {
                Debug.LogError("[PaperUI] " + sourceName + ": empty book file");
                return null;
            }
            Normalize(book);
            return book;
        }
        catch (Exception e)
        {
            Debug.LogError("[PaperUI] " + sourceName + ": cannot parse book: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// After this, every list and each page's slots dictionary is non-null, so code such as
    /// AllElements can iterate them without checks.
    /// </summary>
    public static void Normalize(PaperBookData data)
    {
        if (data.chrome == null) data.chrome = new List<PaperElementData>();
        if (data.templates == null) data.templates = new List<PaperTemplateData>();
        if (data.pages == null) data.pages = new List<PaperPageData>();
        if (data.locales == null) data.locales = new List<string>();
        foreach (PaperTemplateData t in data.templates)
        {
            if (t.elements == null) t.elements = new List<PaperElementData>();
        }
        foreach (PaperPageData p in data.pages)
        {
            if (p.elements == null) p.elements = new List<PaperElementData>();
            if (p.slots == null) p.slots = new Dictionary<string, string>();
        }
    }
}
