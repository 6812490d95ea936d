using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lazy localized tables: each line is looked up by table and key.
/// Use for flavour pools so localization is not resolved until a line is actually drawn.
/// </summary>
public sealed class LocalizedLines : IReadOnlyList<string>
{
    private readonly string table;
    private readonly string[] keys;

    /// <param name="table">Localization table name, for example <c>Dialogue</c> or <c>UI</c>.</param>
    /// <param name="keys">Entry keys inside that table, in display order.</param>
    public LocalizedLines(string table, params string[] keys)
    {
        this.table = table;
        // Null keys give an empty pool with Count 0.
        this.keys = keys ?? new string[0];
    }

    public static LocalizedLines Dialogue(params string[] keys)
    {
        return new LocalizedLines("Dialogue", keys);
    }

    public static LocalizedLines Mechanic(params string[] keys)
    {
        return new LocalizedLines("Mechanic", keys);
    }

    public static LocalizedLines UI(params string[] keys)
    {
        return new LocalizedLines("UI", keys);
    }

    public int Count => keys.Length;

    public int Length => keys.Length;

    public string this[int index] => LocHelper.GetLocalized(table, keys[index]);

    /// <summary>Return the entry key for one line.</summary>
    public string KeyAt(int index)
    {
        return keys[index];
    }

    /// <summary>Return one random localized line.</summary>
    public string Random()
    {
        // The exclusive upper bound keeps the index in range. The pool needs at least one key.
        return this[RNG.GetRandomIntExculsive(0, keys.Length)];
    }

    public IEnumerator<string> GetEnumerator()
    {
        for (int i = 0; i < keys.Length; i++)
        {
            yield return this[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
