/*
 * Flattens a list of strings into numbered tags, either on a GameItem or in the world tag store,
 * and reads it back. An optional int list can be stored in parallel with the strings. A length tag
 * holds the entry count, and each entry gets its own tag keyed by targetTag plus a suffix plus its
 * index. Store, retrieve, append and wipe calls must use the same targetTag to meet. The remaining
 * helpers handle tooltip numbers, the current party, delayed actions and color conversion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetaHelper
{
    /// <summary>
    /// Suffixes appended to targetTag: for "FOO" the count lives in "FOO_LIST_LENGHT_STORAGE_INT",
    /// strings in "FOO_LIST_STORAGE0", "FOO_LIST_STORAGE1", and paired ints in
    /// "FOO_LIST_STORAGE_INT0" and so on.
    /// </summary>
    public const string _LIST_LENGHT_STORAGE_INT = "_LIST_LENGHT_STORAGE_INT";
    public const string _LIST_STORAGE = "_LIST_STORAGE";
    public const string _LIST_STORAGE_INT = "_LIST_STORAGE_INT";

    public const string IGNORE_CHILD_VALUE = "IGNORE_CHILD_VALUE";

    public static void SetIgnoreChildValue(GameItem item)
    {
        item.EnableTag(IGNORE_CHILD_VALUE);
    }

    public static void RemoveIgnoreChildValue(GameItem item)
    {
        item.DisableTag(IGNORE_CHILD_VALUE);
    }

    /// <summary>
    /// Positive values get an explicit sign: 5 gives "+5", while 0 stays "0" and -3 stays "-3".
    /// </summary>
    public static string FormatTooltipInt(int value)
    {
        if (value > 0)
        {
            return "+" + value.ToString();
        }
        return value.ToString();
    }

    public static void StoreListInTagSystem(List<string> stringList, string targetTag, GameItem item)
    {//when using this system be sure that there is no conflict with already existing ones that would necessitate usage setString instead of ModifyTag
        // Storing a shorter list over a longer one only rewrites the count and the first entries;
        // later slots keep their old values but are no longer read back.
        int listLenght = stringList.Count;

        item.ModifyTag(targetTag + _LIST_LENGHT_STORAGE_INT, state => state.Enable().SetInt(listLenght));

        int index = 0;

        foreach (string elem in stringList)
        {
            item.ModifyTag(targetTag + _LIST_STORAGE + index.ToString(), state => state.Enable().SetString(elem));
            index++;
        }
    }

    public static List<string> RetrieveListInTagSystem(string targetTag, GameItem item)
    {
        List<string> stringList = [];

        // The loop count comes only from the length tag, so entries are read by index up to that
        // count and no further.
        int lenght = item.GetTagReadonly(targetTag + _LIST_LENGHT_STORAGE_INT).GetInt();

        for (int i = 0; i < lenght; i++)
        {
            stringList.Add(item.GetTagReadonly(targetTag + _LIST_STORAGE + i.ToString()).GetString());
        }

        return stringList;
    }

    public static void StoreListInWorldTagSystem(List<string> stringList, string targetTag)
    {
        int listLenght = stringList.Count;

        // Same layout as the item version, but written straight through the world tags' GetTag,
        // each tag enabled before being set.
        GameMaster.current.worldTags.GetTag(targetTag + _LIST_LENGHT_STORAGE_INT).Enable().SetInt(listLenght);

        int index = 0;

        foreach (string elem in stringList)
        {
            GameMaster.current.worldTags.GetTag(targetTag + _LIST_STORAGE + index.ToString()).Enable().SetString(elem);
            index++;
        }
    }

    public static List<string> RetrieveListInWorldTagSystem(string targetTag)
    {
        List<string> stringList = [];

        int lenght = GameMaster.current.worldTags.GetTag(targetTag + _LIST_LENGHT_STORAGE_INT).GetInt();

        for (int i = 0; i < lenght; i++)
        {
            stringList.Add(GameMaster.current.worldTags.GetTag(targetTag + _LIST_STORAGE + i.ToString()).GetString());
        }
        return stringList;
    }

    public static void AppendStringInWorldTagSystem(string targetTag, string targetString)
    {
        // Reads the current count n, writes the new string into slot n, then stores n+1. With
        // three entries the string lands in "…_LIST_STORAGE3" and the count becomes 4.
        int lenght = GameMaster.current.worldTags.GetTag(targetTag + _LIST_LENGHT_STORAGE_INT).GetInt();
        GameMaster.current.worldTags.GetTag(targetTag + _LIST_STORAGE + lenght.ToString()).Enable().SetString(targetString);
        GameMaster.current.worldTags.GetTag(targetTag + _LIST_LENGHT_STORAGE_INT).Enable().SetInt(++lenght);
    }

    public static (List<string>, List<int>) RetrieveListInTagSystemStringInt(string targetTag, GameItem item)
    {

        List<string> stringList = [];
        List<int> intList = [];

        int lenght = item.GetTagReadonly(targetTag + _LIST_LENGHT_STORAGE_INT).GetInt();

        for (int i = 0; i < lenght; i++)
        {
            stringList.Add(item.GetTagReadonly(targetTag + _LIST_STORAGE + i.ToString()).GetString());
            intList.Add(item.GetTagReadonly(targetTag + _LIST_STORAGE_INT + i.ToString()).GetInt());
        }

        return (stringList, intList);
    }

    /// <summary>
    /// intList is indexed at the same positions as stringList, so it needs at least as many
    /// entries; the count stored is stringList.Count.
    /// </summary>
    public static void StoreListInTagSystemStringInt(List<string> stringList, List<int> intList, string targetTag, GameItem item)
    {//when using this system be sure that there is no conflict with already existing ones that would necessitate usage setString instead of ModifyTag
        int listLenght = stringList.Count;

        item.ModifyTag(targetTag + _LIST_LENGHT_STORAGE_INT, state => state.Enable().SetInt(listLenght));


        for (int i = 0; i < stringList.Count; i++)
        {
            item.ModifyTag(targetTag + _LIST_STORAGE + i.ToString(), state => state.Enable().SetString(stringList[i]));
            item.ModifyTag(targetTag + _LIST_STORAGE_INT + i.ToString(), state => state.Enable().SetInt(intList[i]));
        }
    }

    public static void WipeListInTagSystemStringInt(string targetTag, GameItem item)
    {
        // The count must be read first, since it is zeroed and disabled only after every slot
        // below it has been blanked and disabled.
        int listLenght = item.GetTagReadonly(targetTag + _LIST_LENGHT_STORAGE_INT).GetInt();

        for (int i = 0; i < listLenght; i++)
        {
            item.ModifyTag(targetTag + _LIST_STORAGE + i.ToString(), state => state.SetString(""));
            item.ModifyTag(targetTag + _LIST_STORAGE_INT + i.ToString(), state => state.SetInt(0));
            item.ModifyTag(targetTag + _LIST_STORAGE + i.ToString(), state => state.Disable());
            item.ModifyTag(targetTag + _LIST_STORAGE_INT + i.ToString(), state => state.Disable());
        }

        item.ModifyTag(targetTag + _LIST_LENGHT_STORAGE_INT, state => state.SetInt(0));
        item.ModifyTag(targetTag + _LIST_LENGHT_STORAGE_INT, state => state.Disable());
    }

    /// <summary>
    /// During a raid the party is the raid's player party; otherwise it is every GameCharacterItem
    /// found under the ship.
    /// </summary>
    public static List<GameCharacterItem> GetCurrentPartyGCI()
    {
        List<GameCharacterItem> currentParty = [];
        if (GameMaster.current.InRaid())
        {
            currentParty.AddRange(GameMaster.current.raidManager.playerParty.GetCharacterItems());
        }
        else
        {
            currentParty.AddRange(GraphUtils.FindAllChildrenType<GameCharacterItem>(GameMaster.current.shipManager.ship));
        }

        return currentParty;
    }

    /// <summary>
    /// A coroutine: nothing happens unless a MonoBehaviour starts it, and WaitForSeconds waits in
    /// scaled game time before running the action once.
    /// </summary>
    public static IEnumerator WaitAndDo(float duration, Action action)
    {
        yield return new WaitForSeconds(duration);
        action();
    }

    /// <summary>
    /// Accepts hex with or without the leading '#', so "FF8000" becomes "#FF8000". The clamped
    /// alpha argument replaces any parsed alpha, and an unparsable string logs an error and yields
    /// white.
    /// </summary>
    public static Color HexToColor(string hex, float alpha = 1)
    {
        if (!hex.StartsWith("#"))
        {
            hex = "#" + hex;
        }
        if (ColorUtility.TryParseHtmlString(hex, out Color color))
        {
            color.a = Mathf.Clamp01(alpha);
            return color;
        }

        Debug.LogError("Invalid hex color string: " + hex);
        return Color.white;
    }

    public static string ColorToHex(Color color)
    {
        // Channels become 0–255 bytes and are written as RRGGBB with no '#' and no alpha, so pure
        // red gives "FF0000", which HexToColor accepts back.
        Color32 c32 = color;
        return $"{c32.r:X2}{c32.g:X2}{c32.b:X2}";
    }

    public static Color CalculateTint(Color original, Color gray)
    {
        // Each channel is the ratio original/gray, or 1 where the gray channel is zero. Original
        // 0.3 over gray 0.6 gives 0.5, while 0.8 over 0.4 gives 2, which the clamp below cuts to
        // 1.
        float r = gray.r > 0 ? original.r / gray.r : 1f;
        float g = gray.g > 0 ? original.g / gray.g : 1f;
        float b = gray.b > 0 ? original.b / gray.b : 1f;

        // Clamp values to [0,1]
        r = Mathf.Clamp01(r);
        g = Mathf.Clamp01(g);
        b = Mathf.Clamp01(b);

        return new Color(r, g, b, 1f);
    }

    public static string FormatTemperature(int temperature) => temperature.ToString() + "°C";
}
