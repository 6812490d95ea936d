/*
 * Opens and runs the intake and outlet windows. OpenWindow works as a toggle: a click on the
 * intake already shown closes the window, and a click on another intake closes it and builds a new
 * one in the same place. It resets the shared state and builds the rows: colour, actions, order
 * and keep sliders, triggers, filter mode toggles and the chip host. RefreshLink and RebuildList
 * then fill in the title and list. Callbacks look the window up again through Window() or
 * OutletWindow() rather than keeping a reference, since those return null for a closed window.
 * OpenOutletWindow follows the same toggle and position pattern with openOutlet.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The intake's window and the outlet's window. A click on an owned intake
/// opens the first, configuring an outlet opens the second.
/// </summary>
public static partial class HopperHelper
{
    public static void OpenWindow(GameItem intake)
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[Hopper] No CustomUIManager, cannot open the window");
            return;
        }

        CustomUIWindow existing = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        bool open = existing != null && existing.IsAlive;
        // Closing runs ResetWindowState through OnClose, which clears openItem.
        if (open && openItem == intake)
        {
            existing.Close();
            return;
        }

        // A window already open for another hopper is rebuilt in place.
        Vector2? keepPosition = open ? existing.Rect.anchoredPosition : null;

        // The close comes before the fields below are set, because its OnClose nulls openItem and
        // listHost and would otherwise wipe the new state.
        if (open)
        {
            existing.Close();
        }

        openItem = intake;
        listHost = null;
        // Pick state is cleared here too, for the case where no window was open and
        // ResetWindowState did not run.
        picking = Pick.None;
        pickingFor = null;

        CustomUIBuilder builder = CustomUIManager.Instance.CreateWindow(WINDOW_ID, WindowTitle(intake), "paper", null, CustomUIManager.Style.Machinery)
            .SetSize(WINDOW_WIDTH, WINDOW_HEIGHT)
            .SetDraggable(true)
            .SetCloseOnEscape(true)
            .OnClose(ResetWindowState);

        // Buttons gathered here get the close button's height once the window is shown.
        var paste = new List<CustomUIElement>();

        AddColorRow(builder, intake, Window);
        builder.AddSeparator();

        builder.BeginRow(6f, TextAnchor.MiddleLeft);
        builder.AddButton(LocHelper.GetLocalizedMechanic("mech_hopper_btn_transfer_now"), () =>
        {
            PlayClick();
            // RunAndRecord returns the units moved, so the sound plays only when something moved.
            if (RunAndRecord(intake) > 0)
            {
                PlayTransfer();
            }
        });
        paste.Add(builder.Last);
        builder.AddButton(LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_copy"), () =>
        {
            CopySettings(intake);
            EmporiumAudioPlayer.Instance?.PlayMatched();
            // The paste button starts disabled while the clipboard is empty, so it is enabled
            // after a copy.
            Window()?.Get(PASTE_BUTTON_ID)?.SetInteractable(true);
        });
        paste.Add(builder.Last);
        builder.AddButton(LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_paste"), () =>
        {
            if (!PasteSettings(intake))
            {
                return;
            }
            EmporiumAudioPlayer.Instance?.PlayUnMatched();

            // The window is closed and opened again to show the pasted
            // settings; silentRebuild keeps that round trip quiet.
            CustomUIWindow current = Window();
            Vector2 position = current != null ? current.Rect.anchoredPosition : Vector2.zero;
            silentRebuild = true;
            current?.Close();           // onClose, which nulls openItem
            OpenWindow(intake);         // openItem back to intake, listHost filled again
            silentRebuild = false;

            CustomUIWindow reopened = Window();
            if (reopened != null)
            {
                // The window was closed just above, so OpenWindow found none open and centred the
                // new one; the old position is put back here.
                reopened.Rect.anchoredPosition = position;
            }
        }, PASTE_BUTTON_ID);
        builder.Last?.SetInteractable(HasClipboard);
        paste.Add(builder.Last);
        builder.AddFlexibleSpace();
        builder.AddButton(LocHelper.GetLocalizedMechanic("mech_hopper_btn_unlink"), () =>
        {
            Unlink(intake);
            EmporiumAudioPlayer.Instance?.PlayUnMatched();
            // RefreshLink also greys out the unlink button and updates the title.
            RefreshLink();
        }, UNLINK_BUTTON_ID);
        paste.Add(builder.Last);
        builder.End();

        builder.AddSeparator();
        builder.AddLabel(OrderText(intake), ORDER_LABEL_ID);
        builder.AddSlider(ORDER_MIN, ORDER_MAX, GetOrder(intake), (value) =>
        {
            // The slider value is a float and is rounded and clamped, so 7.6 is stored as 8.
            int order = Mathf.Clamp(Mathf.RoundToInt(value), ORDER_MIN, ORDER_MAX);
            intake.ModifyTag(ORDER_INT, (TagState state) => state.Enable().SetInt(order), save: false);
            Window()?.Get(ORDER_LABEL_ID)?.SetText(OrderText(intake));
        }, true);
        builder.AddLabel(KeepText(intake), KEEP_LABEL_ID);
        builder.AddSlider(0, KEEP_MAX, GetKeep(intake), (value) =>
        {
            // Keep follows the same rounding, within 0 to KEEP_MAX.
            int keep = Mathf.Clamp(Mathf.RoundToInt(value), 0, KEEP_MAX);
            intake.ModifyTag(KEEP_INT, (TagState state) => state.Enable().SetInt(keep), save: false);
            Window()?.Get(KEEP_LABEL_ID)?.SetText(KeepText(intake));
        }, true);
        builder.AddToggle(OnAddCaption(), IsOnAdd(intake), (on) =>
        {
            PlayClick();
            intake.ModifyTag(ON_ADD_BOOL, (TagState state) => state.Enable().SetBool(on), save: false);
            // Watch is idempotent (the HashSet), so this is safe to repeat.
            if (on)
            {
                // Switching the option off leaves the listener in place, and that listener checks
                // IsOnAdd each time it fires.
                Watch(intake, intake.parentInventory);
            }
        });
        builder.AddToggle(OnMoveCaption(), IsOnMove(intake), (on) =>
        {
            PlayClick();
            // Only the tag changes here; the intake's placement hook reads it when the intake is
            // placed.
            intake.ModifyTag(ON_MOVE_BOOL, (TagState state) => state.Enable().SetBool(on), save: false);
        });

        builder.AddSeparator();
        builder.BeginRow(6f, TextAnchor.MiddleLeft);
        builder.AddLabel(LocHelper.GetLocalizedMechanic("mech_hopper_label_filter"));
        builder.AddFlexibleSpace();
        builder.AddButton(AddItemsCaption(), () =>
        {
            PlayClick();
            // One button both starts and stops picking, and RefreshLink swaps its caption.
            if (picking == Pick.Items)
            {
                StopPick();
            }
            else
            {
                StartPick(Pick.Items);
            }
        }, ADD_BUTTON_ID)
            .WithTooltip(PickHint());
        paste.Add(builder.Last);
        builder.End();

        int mode = GetFilterMode(intake);
        // One toggle per mode value, 0 to 2, which are the FILTER_ constants.
        for (int mi = 0; mi < FILTER_MODE_COUNT; mi++)
        {
            int mode2 = mi;
            builder.AddToggle(FilterCaption(mode2), mode == mode2, (on) =>
            {
                // Radio behaviour: the selected mode cannot be switched off,
                // and turning one on turns the others off.
                if (!on)
                {
                    Window()?.Get(FilterToggleId(mode2))?.SetBool(true, false);
                    return;
                }
                PlayClick();

                for (int i2 = 0; i2 < FILTER_MODE_COUNT; i2++)
                {
                    if (i2 != mode2)
                    {
                        Window()?.Get(FilterToggleId(i2))?.SetBool(false, false);
                    }
                }
                // Mode everything hides the list, so any pick in progress is ended. RefreshLink
                // then fixes the button caption and RebuildList shows or hides the list.
                intake.ModifyTag(FILTER_MODE_INT, (TagState state) => state.Enable().SetInt(mode2), save: false);
                if (mode2 == FILTER_ALL && picking == Pick.Items)
                {
                    StopPick();
                }
                RefreshLink();
                RebuildList();
            }, FilterToggleId(mode2));
        }
        // listHost is the scroll content that FillList fills and clears.
        builder.BeginScrollFlexible(LIST_HEIGHT);
        listHost = builder.CurrentContainer;
        builder.End();

        if (keepPosition.HasValue)
        {
            builder.SetPosition(keepPosition.Value);
        }
        else
        {
            builder.Center();
        }

        builder.Show();
        // This runs after Show, when the close button has a laid-out height.
        SizeButtonsToCloseButton(Window(), paste);

        // silentRebuild is set during the paste reopen, so no open sound plays then.
        if (!silentRebuild && AudioManager.Instance != null)
        {
            AudioManager.Instance.TryPlayOne(intake.soundContainerOpen);
        }

        // RebuildList ends in FillList, which also fits the window height.
        RefreshLink();
        RebuildList();
    }

    // Every action button takes the height of the window's close button.
    static void SizeButtonsToCloseButton(CustomUIWindow window, List<CustomUIElement> buttons)
    {
        RectTransform closeRect = (window?.frame?.closeButton?.transform as RectTransform);
        if (closeRect == null)
        {
            return;
        }
        float h = closeRect.rect.height;
        // A height of zero or less means the layout has not run yet, and the buttons are left as
        // they are.
        if (h <= 0f)
        {
            return;
        }
        foreach (CustomUIElement button in buttons)
        {
            button?.SetPreferredSize(-1f, h);
        }
    }

    static CustomUIWindow Window()
    {
        CustomUIWindow window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        // A window that is no longer alive counts as none.
        return window is { IsAlive: true } ? window : null;
    }

    static CustomUIWindow OutletWindow()
    {
        CustomUIWindow window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow(OUTLET_WINDOW_ID) : null;
        return window is { IsAlive: true } ? window : null;
    }

    // The title shows the link, the unlink button is only live with one,
    // and the add button doubles as stop while picking.
    static void RefreshLink()
    {
        CustomUIWindow window = Window();
        if (window == null || openItem == null)
        {
            return;
        }
        // FindOutlet gives null both when the intake is unlinked and when the outlet is missing or
        // not owned, and either case shows as unlinked in red.
        GameItem outlet = FindOutlet(openItem);
        string link = outlet == null
            ? RichTextBuilder.Color(Unlinked(), RenderHandler.ColorPalette.LightRed)
            : RichTextBuilder.Color(LocHelper.GetLocalizedMechanic("mech_hopper_connected_to", new object[] { Label(outlet), PlaceName(outlet) }), RenderHandler.ColorPalette.LightCyan);
        window.SetTitle(WindowTitle(openItem) + " · " + link);
        window.Get(UNLINK_BUTTON_ID)?.SetInteractable(outlet != null);
        window.Get(ADD_BUTTON_ID)?.SetText(picking == Pick.Items
            ? LocHelper.GetLocalizedUI("ui_storage_coordinator_stop")
            : AddItemsCaption());
    }

    // ----------------------------------------------------- outlet window ---

    const string OUTLET_WINDOW_ID = "outlet_hopper";
    /// <summary>
    /// Starting height only; FitWindowHeight adjusts it after Show.
    /// </summary>
    const float OUTLET_WINDOW_HEIGHT = 240f;

    /// <summary>
    /// The outlet whose window is open, used for the toggle and the close sound.
    /// </summary>
    static GameItem openOutlet;

    /// <summary>
    /// The outlet's window: its colour, and a button that runs every intake
    /// linked to it.
    /// </summary>
    public static void OpenOutletWindow(GameItem outlet)
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[Hopper] No CustomUIManager, cannot open the outlet window");
            return;
        }

        CustomUIWindow existing = OutletWindow();
        if (existing != null && openOutlet == outlet)
        {
            existing.Close();
            return;
        }
        // Closing runs OnClose, which nulls openOutlet before it is set again below.
        Vector2? keepPosition = existing?.Rect.anchoredPosition;
        existing?.Close();

        openOutlet = outlet;
        CustomUIBuilder builder = CustomUIManager.Instance.CreateWindow(OUTLET_WINDOW_ID, WindowTitle(outlet), "paper", null, CustomUIManager.Style.Machinery)
            .SetSize(WINDOW_WIDTH, OUTLET_WINDOW_HEIGHT)
            .SetDraggable(true)
            .SetCloseOnEscape(true)
            .OnClose(() =>
            {
                // openOutlet is read for its sound before it is cleared.
                if (openOutlet != null && AudioManager.Instance != null)
                {
                    AudioManager.Instance.TryPlayOne(openOutlet.soundContainerClose);
                }
                openOutlet = null;
            });
        AddColorRow(builder, outlet, OutletWindow);
        builder.AddSeparator();
        builder.BeginRow(6f, TextAnchor.MiddleLeft);
        builder.AddButton(LocHelper.GetLocalizedMechanic("mech_hopper_btn_transfer_now"), () =>
        {
            PlayClick();
            RunOutlet(outlet);
        });
        CustomUIElement transferButton = builder.Last;
        // The button is enabled only if at least one intake is linked, checked once when the
        // window opens.
        transferButton?.SetInteractable(FindIntakesOf(outlet).Count > 0);
        builder.End();

        if (keepPosition.HasValue)
        {
            builder.SetPosition(keepPosition.Value);
        }
        else
        {
            builder.Center();
        }
        CustomUIWindow window = builder.Show();
        SizeButtonsToCloseButton(window, new List<CustomUIElement>{transferButton});
        FitWindowHeight(window);

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.TryPlayOne(outlet.soundContainerOpen);
        }
    }
}
