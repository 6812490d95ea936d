/*
 * Builds the filter list part of the intake window. The list is a grid of chips, one per
 * identifier in the open intake's filter list, and a click on a chip removes that identifier.
 * FillList clears listHost and shows or hides the scroll area and the add button by filter mode.
 * It then refits the window height and, in allow or block mode, adds the chips. RebuildList runs
 * FillList and then re-lays out the whole window. Chip clicks write the list back through
 * SetFilterList and call RebuildList again, so the grid follows the stored tag. Both depend on
 * openItem and listHost, which OpenWindow sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class HopperHelper
{
    static void FitWindowHeight()
    {
        // Window() gives null once the intake window is closed, and the other overload then does
        // nothing.
        FitWindowHeight(Window());
    }

    /// <summary>
    /// Fits the window's height to its content once laid out, keeping the
    /// window's top edge where it was.
    /// </summary>
    static void FitWindowHeight(CustomUIWindow window)
    {
        RectTransform content = window?.frame?.contentRoot;
        if (window == null || window.Rect == null || content == null)
        {
            return;
        }

        float current = window.Rect.rect.height;
        // After the rebuild, content.rect is up to date, so headerAndGaps is what the frame adds
        // around the content. For example, a 760 window with 600 of content leaves 160, and a
        // preferred height of 420 gives natural = 580.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        float headerAndGaps = current - content.rect.height;
        // Round up, so the content never ends up a fraction short.
        float natural = Mathf.Ceil(LayoutUtility.GetPreferredHeight(content) + headerAndGaps);
        if (Mathf.Approximately(natural, current))
        {
            return;
        }
        window.SetSize(WINDOW_WIDTH, natural);
        Vector2 position = window.Rect.anchoredPosition;
        // The pivot stays fixed while resizing, so y is shifted to keep the top edge still. With
        // pivot 0.5, going from 760 to 580 adds 0.5 × 180 = 90 to y.
        position.y += (1f - window.Rect.pivot.y) * (current - natural);
        window.Rect.anchoredPosition = position;
    }

    static void RebuildList()
    {
        CustomUIWindow window = Window();
        // ResetWindowState nulls openItem and listHost on close, so late calls from chips or
        // picking stop here.
        if (window == null || listHost == null || openItem == null)
        {
            return;
        }
        FillList(window);
        CustomUIBuilder.RebuildLayout(window.Rect);
    }

    static void FillList(CustomUIWindow window)
    {
        CustomUIBuilder.ClearContainer(listHost);
        CustomUIBuilder builder = new CustomUIBuilder(CustomUIManager.Instance, window, listHost);

        int mode = GetFilterMode(openItem);
        bool filtered = mode != FILTER_ALL;

        // With no filter there is no list to show.
        ScrollRect scroll = listHost.GetComponentInParent<ScrollRect>(true);
        if (scroll != null)
        {
            scroll.gameObject.SetActive(filtered);
        }

        window.Get(ADD_BUTTON_ID)?.SetVisible(filtered);

        // This runs after the scroll area is shown or hidden, so the window shrinks in mode
        // everything and grows back for allow or block.
        FitWindowHeight();

        if (!filtered)
        {
            return;
        }
        List<string> identifiers = GetFilterList(openItem);
        if (identifiers.Count == 0)
        {
            builder.AddLabel(mode == FILTER_ALLOW
                ? LocHelper.GetLocalizedMechanic("mech_hopper_list_empty_allow")
                : LocHelper.GetLocalizedMechanic("mech_hopper_list_empty_block"));
            return;
        }

        // A grid of chips; clicking one removes it from the list.
        builder.BeginGrid(CHIP_COLUMNS, CHIP_WIDTH, CHIP_HEIGHT, 4f);
        foreach (string identifier in identifiers)
        {
            // Each removal closure keeps its own identifier.
            string id = identifier;
            (string itemName, Sprite sprite) = Describe(id);

            AddChip(builder, sprite, itemName, LocHelper.GetLocalizedMechanic("mech_hopper_chip_remove", new object[] { itemName }), () =>
            {
                PlayClick();
                // The list is re-read at click time, so identifiers picked since the grid was
                // drawn are kept.
                List<string> current = GetFilterList(openItem);
                current.Remove(id);
                SetFilterList(openItem, current);
                RebuildList();
            });
        }
        builder.End();
    }

    /// <summary>
    /// One chip: a notched plate holding the item's icon and name.
    /// </summary>
    static void AddChip(CustomUIBuilder builder, Sprite sprite, string itemName, string tooltip, Action onClick)
    {
        // Content first, then nested into the plate.
        builder.AddImage((Sprite)null, CHIP_WIDTH, CHIP_HEIGHT).WithTooltip(tooltip);
        // builder.Last is read right after each add, before the next add replaces it.
        CustomUIElement plate = builder.Last;
        builder.AddImage(sprite, CHIP_ICON, CHIP_ICON);
        CustomUIElement icon = builder.Last;
        if (sprite == null)
        {
            // A chip with no sprite gets a faint tint instead of an icon.
            icon?.SetImageColor(new Color(1f, 1f, 1f, 0.15f));
        }
        builder.AddLabel(itemName);
        CustomUIElement name = builder.Last;
        if (name?.text != null)
        {
            name.text.horizontalAlignment = HorizontalAlignmentOptions.Center;
            name.text.enableWordWrapping = true;
        }

        // Without a plate root, the icon and name stay as loose cells in the grid.
        if (plate?.root == null)
        {
            return;
        }
        MachineStorageCoordinator.SetupChipPlate(plate, onClick);
        if (plate.image != null)
        {
            plate.image.sprite = MachineryStyle.PlateNotched;
            plate.image.type = Image.Type.Sliced;
            plate.image.pixelsPerUnitMultiplier = 0.5f;
            plate.image.preserveAspect = false;
        }
        // Icon and name are moved inside the plate only after it is styled.
        MachineStorageCoordinator.NestInPlate(icon, plate);
        MachineStorageCoordinator.NestInPlate(name, plate);
    }
}
