/*
 * Builds StoreResponse objects, each holding a title, a closable flag and a list of choices that
 * pair a displayed item with an action, all made through EmporiumEntry.PrepChoice. The after-hours
 * response offers a plain option plus one option per owned backpack. Choosing any of them hides
 * the response window and opens the map. While the butcher hunt is on and the chosen carrier has
 * no gun inside, the choice only shows a notice instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResponseList
{
    public static StoreResponse CreateTestResponse()
    {
        StoreResponse response = new StoreResponse();
        response.identifier = "test_response";
        response.title = "Test Response";
        response.choices = new List<(GameItem, Action)>();
        response.closable = true;
        response.choices.Add(EmporiumEntry.PrepChoice(DirectoryMaster.Item("trade"), "(Trade) See what they have to offer.",
            choiceAction: () =>
            {
                Debug.Log("Trade choice selected");
            }));
        return response;
    }

    public static StoreResponse CreateAfterhoursResponse()
    {
        StoreResponse response = new StoreResponse();
        response.identifier = "afterhours_response";
        response.title = LocHelper.GetLocalizedMechanic("response_afterhours_title");
        response.choices = new List<(GameItem, Action)>();
        response.closable = true;

        List<GameItem> ownedBackpacks = EmporiumEntry.Instance.GetAllOwnedItemsByTag("BACKPACK_TAG");

        // isHunted is read once, when the response is built. It fixes the descriptions and the
        // plain option's check, while the backpack actions read the hunt state again at click
        // time.
        bool isHunted = StoreClientData.IsButcherHunting();
        string needGun = LocHelper.GetLocalizedMechanic("response_afterhours_need_gun", LocHelper.GetLocalizedClientName("name_the_butcher"));

        response.choices.Add(EmporiumEntry.PrepChoice(
            DirectoryMaster.Item("plastic_bag"),
            LocHelper.GetLocalizedMechanic("response_afterhours_no_backpack"),
            choiceAction: () =>
            {
                if (isHunted)
                {
                    StoreUIManager.Instance.Notify(needGun, "default");
                    return;
                }
                    EmporiumEntry.Instance.HideResponseWindow();
                MapUIManager.Instance.OpenUI();
            },
            description: isHunted ? needGun : ""));

        foreach (GameItem backpack in ownedBackpacks)
        {
            // The choice shows a separate item that carries the backpack's sprite and current
            // value, so the real backpack is not put in the choice list. The action still reaches
            // the original backpack through the closure.
            GameItem backpackClone = DirectoryMaster.Item("");
            backpackClone.SetSpriteAndShape(backpack.spriteAtlasPath, backpack.spritePath);
            backpackClone.SetValue(backpack.GetCurrentValue(false, true, true));

            // Example: with the hunt on, a backpack without a gun gets the warning as its
            // description. With the hunt off, every backpack gets an empty one.
            bool backpackUnarmed = isHunted && !GunHelper.HasGunInside(backpack);

            response.choices.Add(EmporiumEntry.PrepChoice(
                backpackClone,
                LocHelper.GetLocalizedMechanic("response_afterhours_select_backpack", backpack.name),
                true,
                choiceAction: () =>
                {
                    if (StoreClientData.IsButcherHunting() && !GunHelper.HasGunInside(backpack))
                    {
                        StoreUIManager.Instance.Notify(needGun, "default");
                        return;
                    }
                    Debug.Log("Backpack selected: " + backpack.name);
                    EmporiumEntry.Instance.selectedBackpack = backpack;
                    EmporiumEntry.Instance.HideResponseWindow();
                    MapUIManager.Instance.OpenUI();
                },
                description: backpackUnarmed ? needGun : ""));
        }

        return response;
    }  
}
