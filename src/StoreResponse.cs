/*
 * Holds the data of one response window and shows two kinds of them: the after-hours one built by
 * ResponseList, and a listing of a supply crate's contents, which marks the crate scanned before
 * listing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Components;

public class StoreResponse
{
    public string identifier;
    public string title;
    public bool closable;
    public List<(GameItem, Action)> choices;

    public static void ShowAfterhourResponse()
    {
        EmporiumEntry.Instance.ShowResponseWindow(ResponseList.CreateAfterhoursResponse());
    }

    public static void ShowSupplyCrateResponse(GameItem supplyCrate)
    {
        PreBuiltItemHelper.MarkCrateScanned(supplyCrate);
        StoreResponse response = new StoreResponse();
        response.identifier = "supplyCrateResponse";
        response.title = "Supply Crate Contents";
        response.choices = new List<(GameItem, Action)>();
        response.closable = true;
        foreach (GameItem item in GraphUtils.FindChildrenType<GameItem>(supplyCrate))
        {
            // Each child GameItem is shown as a new item looked up by its identifier, with an
            // empty action, so choosing it changes nothing.
            response.choices.Add(EmporiumEntry.PrepChoice(DirectoryMaster.Item(item.identifier), "Scanned Item", false, "", null, null, () => { }, true, false));
        }
        EmporiumEntry.Instance.ShowResponseWindow(response);
    }
}
