/*
 * Builds a mouse trap item with a single slot that accepts owned processed cheese or animal items.
 * At each cycle end, an empty or cheese-baited trap rolls for a capture. A capture removes the
 * cheese and places a new rat of random sex and lifespan in the slot, while a missed roll may
 * still eat the bait. Slot add and remove callbacks swap the sprite to show cheese, a male rat, a
 * female rat or an empty trap.
 */
using UnityEngine;

public class RatTrap
{
    public const string MOUSE_TRAP_TAG = "MOUSE_TRAP_TAG";

    public static GameItem CreateMouseTrap()
    {
        var (window, trapSlot) = CreateMouseTrapWindow();

        GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_husbandry", "mouse_trap");
        machine.name = LocHelper.GetLocalizedItem("husbandry_mouse_trap_name");
        machine.flavorText = LocHelper.GetLocalizedItem("husbandry_mouse_trap_flavor");
        machine.unitValue = 50;
        machine.EnableTag(MOUSE_TRAP_TAG, false);
        machine.EnableTag("CONTAINER_TAG", false);
        machine.EnableTag("NESTABLE_DEVICE_TAG", false);

        AudioHelper.InitPlasticMachinery(machine);

        trapSlot.SetBackgroundFadeSprite("Items/items_food", "cheese", 0.5f, 0.5f);
        trapSlot.mayInventoryAddItemFunc = (item, _inventory) =>
        {
            // Both the trap and the incoming item must be owned before anything can be placed.
            if (!GeneralHelper.IsItemOwned(machine))
            {
                return false;
            }

            if (!GeneralHelper.IsItemOwned(item))
            {
                return false;
            }

            // Backpacks and containers are refused before the type checks, even if they carry the
            // animal tag.
            if (item.IsTag("BACKPACK_TAG") || item.IsTag("CONTAINER_TAG"))
            {
                return false;
            }

            // Food other than processed cheese falls through to the animal check and is rejected.
            if (item.IsGameItemType("FOOD"))
            {
                if (item.identifier.Equals("processed_cheese"))
                {
                    return true;
                }
            }

            if (item.IsTag("ANIMAL_ITEM_TAG"))
            {
                return true;
            }

            return false;
        };

        trapSlot.onSlotAddItemEndFunc = (addedItem, parentInventory, slot) =>
        {
            if (addedItem.identifier.Equals("processed_cheese"))
            {
                machine.SetSpriteAndShape("Items/items_husbandry", "mouse_trap_cheese");
            }
            else
            {
                // Only rats change the sprite: any sex other than MALE shows the female sprite,
                // and other animals keep the current sprite.
                if (addedItem.IsTag("ANIMAL_ITEM_TAG") && addedItem.GetTagReadonly("ANIMAL_SPECIES_TAG").GetString().Equals("ANIMAL_RAT"))
                {
                    if (addedItem.GetTagReadonly("ANIMAL_SEXE_TAG").GetString().Equals("MALE"))
                    {
                        machine.SetSpriteAndShape("Items/items_husbandry", "mouse_trap_m");
                    }
                    else
                    {
                        machine.SetSpriteAndShape("Items/items_husbandry", "mouse_trap_f");
                    }
                }
            }
        };
        trapSlot.onSlotRemoveItemEndFunc = (removedItem, parentInventory, slot) =>
        {
            // Any removal resets the trap to its plain sprite.
            machine.SetSpriteAndShape("Items/items_husbandry", "mouse_trap");
        };

        machine.onCycleEndSlotItemFunc = (curItem, curInv, marker) =>
        {
            var cheese = trapSlot.childItem;
            bool isCheese = cheese != null && cheese.identifier.Equals("processed_cheese");
            bool isEmpty = cheese == null;

            // A slot holding anything other than cheese, such as a caught rat, skips rolling, so a
            // rat stays until it is removed.
            if (!isCheese && !isEmpty)
            {
                return;
            }

            // A baited trap rolls with 50 and an empty trap rolls with 1.
            bool capture = RNG.Roll(isCheese ? 50 : 1);
            if (capture)
            {
                if (isCheese)
                {
                    // The cheese is destroyed before the rat is created, so the rat is offered to
                    // a slot that no longer holds the bait.
                    cheese.Destroy();
                }

                var sex = RNG.Roll(50) ? "MALE" : "FEMALE";
                int lifespan = RNG.GetRandomInt(3, 7);
                var rat = PreBuiltItemHelper.CreateRat(sex, lifespan, false);
                GraphUtils.TryAcceptAll(trapSlot, rat, -1);
            }
            else
            {
                if (isCheese)
                {
                    // On a missed capture the cheese is eaten only if a second roll of 25
                    // succeeds.
                    if (RNG.Roll(25))
                    {
                        cheese.Destroy();
                    }
                }
            }
        };

        machine.onLoaded = (item) =>
        {
            // The nestable tag is enabled again whenever the item is loaded.
            item.EnableTag("NESTABLE_DEVICE_TAG", false);
        };

        return machine;
    }

    public static (PixelWindow, GameSlotInventory) CreateMouseTrapWindow()
    {
        var trapSlot = new GameSlotInventory();
        // The slot inventory carries the trap tag as well as the item.
        trapSlot.EnableTag(MOUSE_TRAP_TAG);

        var window = MachineHelper.CreateMachineryWindow(true, new MachineryPanel[]
            {
                MachineHelper.Panel(null, trapSlot,"trap", true)
            }
        );
        return (window, trapSlot);
    }

    public static GameSlotInventory GetTrapSlot(GameItem trap)
    {
        // Returns the first body storage as a slot inventory, or null if that storage is some
        // other kind.
        return MachineHelper.GetBodyStorage(trap, 0) as GameSlotInventory;
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        // Items that are not traps return at once.
        if (!item.IsTag(MOUSE_TRAP_TAG))
        {
            return;
        }
    }
}
