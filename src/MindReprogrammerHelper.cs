using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MindReprogrammerHelper
{
    //tag set on the item that opts it into the mind reprogrammer
    public const string MIND_REPROGRAMMER_TAG = "MIND_REPROGRAMMER_TAG";
    //charge accumulated by feeding it electronics
    public const string CHARGE_INT = "MIND_REPROGRAMMER_CHARGE_INT";
    //days remaining before it can rewrite a perk again
    public const string COOLDOWN_DAYS_INT = "MIND_REPROGRAMMER_COOLDOWN_DAYS_INT";
    //charge consumed is the perk cost, and each consumed point costs 5 days of cooldown
    public const int COOLDOWN_DAYS_PER_CHARGE = 5;
    /// <summary>
    /// Size put back when a perk that shrank the inventory is removed.
    /// </summary>
    const int NORMAL_INVENTORY_WIDTH = 24;
    const int NORMAL_INVENTORY_HEIGHT = 10;

    //plain CustomUI window id of the perk picker
    const string WINDOW_ID = "mind_reprogrammer";
    const float WINDOW_WIDTH = 560f;
    const float WINDOW_HEIGHT = 480f;
    const float LIST_HEIGHT = 340f;

    const float PERK_ICON_SIZE = 32f;
    const float PERK_CELL_SIZE = 40f;

    //item the open window writes to, each window instance is one target
    static GameItem openItem;
    //rebuilt list container of the open window
    static RectTransform listHost;

    //one time wiring of a freshly created mind reprogrammer
    public static void InitMindReprogrammer(GameItem item)
    {
        // Calling this again resets charge and cooldown to zero.
        item.EnableTag(MIND_REPROGRAMMER_TAG);
        item.ModifyTag(CHARGE_INT, state => state.Enable().SetInt(0));
        item.ModifyTag(COOLDOWN_DAYS_INT, state => state.Enable().SetInt(0));
        //lets turbo boosters target it, also after loading
        item.EnableTag("TURBO_BOOST_ELIGIBLE_TAG");
        // Each call adds another handler.
        item.onLoaded += loaded =>
            loaded.EnableTag("TURBO_BOOST_ELIGIBLE_TAG");

        // Each cycle end ticks the cooldown down.
        item.onCycleEndSlotItemFunc = (self, host, slot) => OnNight(self);

        //a turbo booster can only target it while it is on cooldown
        item.canItemTargetThisFunc = (source, self) =>
            !MachineTurboBoosterAdv.IsTurboBooster(source) || GetCooldown(self) > 0;

        //can only be used while owned
        item.mayActivateSlotItemFunc = (self, _, _) =>
            GeneralHelper.IsItemOwned(self);
        item.canActivateSlotItemFunc = (self, _, _) =>
            GeneralHelper.IsItemOwned(self);

        item.onActivateSlotItemFunc = (self, _, _) => OpenWindow(self);
    }

    public static int GetCharge(GameItem item) => item.GetTagReadonly(CHARGE_INT).GetInt();

    public static int GetCooldown(GameItem item) => item.GetTagReadonly(COOLDOWN_DAYS_INT).GetInt();

    public static bool CanAddCharge(GameItem target) =>
        target != null && target.IsTag(MIND_REPROGRAMMER_TAG);

    //each feed adds one charge per unit of the electronic, and its value to the item
    public static void AddCharge(GameItem item, GameItem electronic)
    {
        if (!CanAddCharge(item) || electronic == null)
        {
            return;
        }
        // A unit count below 1 still counts as one, e.g. three units worth 10 each add 3 charge
        // and 30 value.
        int count = Mathf.Max(1, electronic.unitCount);
        item.ModifyTag(CHARGE_INT, state => state.Enable().SetInt(GetCharge(item) + count));
        item.unitValue += electronic.unitValue * count;

        // Destroyed only after its count and value were read.
        electronic.Destroy();

        EmporiumAudioPlayer.Instance.ratchet.Play();

        // The open picker has charge-dependent buttons, so it is rebuilt when its own item
        // changes.
        if (openItem == item)
        {
            RebuildList();
        }
    }

    //the cooldown counts down along with days that pass
    static void OnNight(GameItem item)
    {
        // Stops at zero, so a 10 day cooldown takes 10 cycle ends to clear.
        int days = GetCooldown(item);
        if (days <= 0)
        {
            return;
        }
        item.ModifyTag(COOLDOWN_DAYS_INT, state => state.Enable().SetInt(--days));
        if (openItem == item)
        {
            RebuildList();
        }
    }

    //perks the user is allowed to rewrite
    public static List<StartingPerk> GetEditablePerks()
    {
        // A fresh list in definition order on each call.
        List<StartingPerk> result = new();
        foreach (StartingPerk definition in StartingPerkList.AllPerkDefinitions())
        {
            if (definition.mindEditable)
            {
                result.Add(definition);
            }
        }
        return result;
    }

    //charge is paid positively whatever the sign of the perk cost
    public static int GetCost(StartingPerk definition) => Mathf.Abs(definition.cost);

    //the active perk a definition can not coexist with, or null
    static StartingPerk FindIncompatibleActivePerk(StartingPerk definition)
    {
        // Incompatibility may be declared on either perk only, so both lists are checked, and a
        // null list counts as none. The first clash in active perk order is returned.
        foreach (StartingPerk active in PlayerStore.Instance.startingPerks)
        {
            if (definition.incompatiblePerks != null &&
                definition.incompatiblePerks.Contains(active.id))
            {
                return active;
            }
            if (active.incompatiblePerks != null &&
                active.incompatiblePerks.Contains(definition.id))
            {
                return active;
            }
        }
        return null;
    }

    //can only apply while off cooldown, without a clash, and when the cost fits in the charge
    public static bool CanApply(GameItem item, StartingPerk definition)
    {
        bool active = StartingPerk.IsPerkActive(definition.id);
        // Cooldown is checked first, so nothing can be added or removed while it runs.
        if (GetCooldown(item) > 0)
        {
            return false;
        }
        //negative perks can only be removed, never added
        if (!active && definition.type == StartingPerk.StartingPerkType.NEGATIVE)
        {
            return false;
        }
        // Removing an active perk skips the clash check, only adding can clash.
        if (!active && FindIncompatibleActivePerk(definition) != null)
        {
            return false;
        }
        // Removal pays the cost too.
        if (GetCharge(item) < GetCost(definition))
        {
            return false;
        }
        return true;
    }

    //the incompatible perk that keeps a definition from activating, none if it is
    //already active
    static string GetBlockTooltip(StartingPerk definition)
    {
        // Also null when the perk is blocked only by cooldown, charge or being negative, so those
        // rows get no hover reason.
        if (StartingPerk.IsPerkActive(definition.id))
        {
            return null;
        }
        StartingPerk clash = FindIncompatibleActivePerk(definition);
        if (clash == null)
        {
            return null;
        }
        return LocHelper.GetLocalizedUI("ui_mind_reprogrammer_incompatible", clash.GetLocalizedDisplayName());
    }

    //adds the perk, or drops it if it is already held, the cost is paid either way
    public static void Apply(GameItem item, StartingPerk definition)
    {
        // Rechecked here since callers need not have checked.
        if (!CanApply(item, definition))
        {
            return;
        }

        // This check must come before the perk list changes, as it picks add or remove.
        if (StartingPerk.IsPerkActive(definition.id))
        {
            StartingPerk.RemovePerk(definition.id);
            OnPerkRemoved(definition.id);
        }
        else
        {
            PlayerStore.Instance.startingPerks.Add(definition);
            OnPerkAdded(definition.id);
        }

        int cost = GetCost(definition);
        // CanApply guarantees charge is at least the cost, so charge never goes negative here.
        item.ModifyTag(CHARGE_INT, state => state.Enable().SetInt(GetCharge(item) - cost));
        // The cooldown is set, not added. Cost 3 gives 15 days, and a zero cost perk leaves no
        // cooldown and spends no charge.
        item.ModifyTag(COOLDOWN_DAYS_INT, state => state.Enable().SetInt(cost * COOLDOWN_DAYS_PER_CHARGE));

        AudioManager.Instance.Play2("turbo");
    }

    //resets the consumption counters of a newly added addiction
    static void OnPerkAdded(string perkId)
    {
        if (perkId.Equals("nicotine_addiction"))
        {
            PlayerStore.Instance.healthData.daysSinceNicotineConsumption = 0;
        }
        if (perkId.Equals("alcohol_addiction"))
        {
            PlayerStore.Instance.healthData.daysSinceAlcoholConsumption = 0;
        }
        if (perkId.Equals("narcotic_addiction"))
        {
            PlayerStore.Instance.healthData.daysSinceNarcoticConsumption = 0;
            PlayerStore.Instance.healthData.daysSinceNarcoticRelief = 999;
        }
    }

    //resets the consumption counters of a removed addiction, and restores the inventory size
    static void OnPerkRemoved(string perkId)
    {
        if (perkId.Equals("nicotine_addiction"))
        {
            PlayerStore.Instance.healthData.daysSinceNicotineConsumption = 0;
        }
        if (perkId.Equals("alcohol_addiction"))
        {
            PlayerStore.Instance.healthData.daysSinceAlcoholConsumption = 0;
        }
        if (perkId.Equals("narcotic_addiction"))
        {
            PlayerStore.Instance.healthData.daysSinceNarcoticConsumption = 0;
            PlayerStore.Instance.healthData.daysSinceNarcoticRelief = 999;
        }
        if (perkId.Equals("minimalist") || perkId.Equals("ascetic"))
        {//these only ever shrink the inventory, so removing one needs the size back
            // SetShape comes before the element and then the window are validated.
            EmporiumEntry.Instance.invElement.SetShape(NORMAL_INVENTORY_WIDTH, NORMAL_INVENTORY_HEIGHT);
            EmporiumEntry.Instance.invElement.Validate();
            EmporiumEntry.Instance.invWindow.Validate();
        }
    }

    //centered plain-CustomUI window with a list of rewritable perks, each toggling the perk
    public static void OpenWindow(GameItem item)
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[MindReprogrammer] No CustomUIManager, cannot open the picker");
            return;
        }

        //keep the window where the user left it between opens
        CustomUIWindow existing = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        // Read before CreateWindow runs again for the same id, so a reopen keeps the last
        // position.
        Vector2? rememberedPos = (existing != null && existing.IsAlive)
            ? existing.Rect.anchoredPosition : null;

        // One shared id and a static openItem mean only one picker exists; opening it for another
        // item retargets it.
        CustomUIBuilder builder = CustomUIManager.Instance
            .CreateWindow(WINDOW_ID,
                LocHelper.GetLocalizedItem("item_mind_reprogrammer_name"),
                "paper", null, CustomUIManager.Style.Auto)
            .SetSize(WINDOW_WIDTH, WINDOW_HEIGHT)
            .SetDraggable(true)
            .SetCloseOnEscape(true)
            .OnClose(() =>
            {
                openItem = null;
                listHost = null;
            });

        openItem = item;
        // listHost stays null until the scroll container exists, so a rebuild triggered in between
        // does nothing.
        listHost = null;

        //the perk list scrolls inside the window
        builder.BeginScroll(LIST_HEIGHT);
        // CurrentContainer is taken inside the scroll block, before End leaves it.
        listHost = builder.CurrentContainer;
        builder.End();

        if (rememberedPos.HasValue)
        {
            builder.SetPosition(rememberedPos.Value);
        }
        else
        {
            builder.Center();
        }
        builder.Show();

        // The list is built last, once openItem and listHost are set and the window is shown.
        RebuildList();
    }

    public static void CloseWindow()
    {
        if (CustomUIManager.Instance == null)
        {
            return;
        }
        CustomUIManager.Instance.CloseWindow(WINDOW_ID);
    }

    //the perk's own icon
    static Sprite GetPerkIcon(StartingPerk definition) =>
        StartingPerkIconLoader.GetIcon(definition);

    //icon tint by perk type
    static Color GetPerkIconColor(StartingPerk definition)
    {
        PerkUIController controller = PerkUIController.Instance;
        switch (definition.type)
        {
            case StartingPerk.StartingPerkType.POSITIVE:
                // Without the perk screen's controller, plain green, red and orange are the
                // fallbacks, with orange covering every type that is neither positive nor
                // negative.
                return controller != null ? controller.green : Color.green;
            case StartingPerk.StartingPerkType.NEGATIVE:
                return controller != null ? controller.red : Color.red;
            default:
                return controller != null ? controller.orange : new Color(1f, 0.65f, 0f);
        }
    }

    //the perk screen's own tiles, the special highlighted one for active perks
    static Sprite GetPerkBackground(bool active)
    {
        AdvCalendarUIManager manager = AdvCalendarUIManager.Instance;
        if (manager == null)
        {
            return null;
        }
        // Falls back from the highlight tile to the prefab's background sprite and then to the
        // highlight again, so null is possible and the caller then skips the tile.
        if (active && manager.highlightPerkBackground != null)
        {
            return manager.highlightPerkBackground;
        }
        StartingPerkElement element = manager.perkElementPrefab != null
            ? manager.perkElementPrefab.GetComponent<StartingPerkElement>() : null;
        if (element != null && element.background != null && element.background.sprite != null)
        {
            return element.background.sprite;
        }
        return manager.highlightPerkBackground;
    }

    //the perk screen's own tile behind the icon, the tinted icon on top
    static void AddPerkIcon(CustomUIBuilder builder, StartingPerk definition, bool active)
    {
        Sprite background = GetPerkBackground(active);
        CustomUIElement cell = null;
        if (background != null)
        {
            // Both tile and icon get the tooltip, since the icon covers the tile's center.
            builder.AddImage(background, PERK_CELL_SIZE, PERK_CELL_SIZE);
            cell = builder.Last;
            AttachPerkTooltip(cell, definition);
        }

        builder.AddImage(GetPerkIcon(definition), PERK_ICON_SIZE, PERK_ICON_SIZE);
        CustomUIElement icon = builder.Last;
        icon?.SetImageColor(GetPerkIconColor(definition));
        AttachPerkTooltip(icon, definition);

        //parented onto the tile so it sits centered on top of it
        if (cell?.root == null || icon?.Rect == null)
        {
            return;
        }
        RectTransform iconRect = icon.Rect;
        // worldPositionStays false, so the icon takes the tile's local space instead of keeping
        // its row position.
        iconRect.SetParent(cell.root.transform, false);
        iconRect.anchorMin = new Vector2(0.5f, 0.5f);
        iconRect.anchorMax = new Vector2(0.5f, 0.5f);
        iconRect.pivot = new Vector2(0.5f, 0.5f);
        iconRect.anchoredPosition = Vector2.zero;
        iconRect.sizeDelta = new Vector2(PERK_ICON_SIZE, PERK_ICON_SIZE);
    }

    //hover tooltip like the perk screen's, a hit target needs a raycast one
    static void AttachPerkTooltip(CustomUIElement element, StartingPerk definition)
    {
        if (element == null || element.root == null)
        {
            return;
        }
        // Pointer enter and exit only reach elements whose graphic is a raycast target.
        if (element.image != null)
        {
            element.image.raycastTarget = true;
        }
        if (element.text != null)
        {
            element.text.raycastTarget = true;
        }
        // One hover component per element; elements are rebuilt rather than reused.
        element.root.AddComponent<PerkHoverTooltip>().perk = definition;
    }

    static void RebuildList()
    {
        CustomUIWindow window = CustomUIManager.Instance != null
            ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        if (window == null || !window.IsAlive || listHost == null || openItem == null)
        {
            return;
        }

        // Old rows are cleared before a new builder writes into the same container.
        CustomUIBuilder.ClearContainer(listHost);
        CustomUIBuilder builder = new CustomUIBuilder(CustomUIManager.Instance, window, listHost);

        foreach (StartingPerk definition in GetEditablePerks())
        {
            // Active negative perks stay listed so they can be removed.
            bool active = StartingPerk.IsPerkActive(definition.id);
            //inactive perks are only offered when they are positive
            if (!active && definition.type != StartingPerk.StartingPerkType.POSITIVE)
            {
                continue;
            }
            // Taken before the row is built; each click rebuilds after Apply, so these are
            // recomputed.
            bool can = CanApply(openItem, definition);
            string blockTooltip = can ? null : GetBlockTooltip(definition);

            builder.BeginRow(4f, TextAnchor.MiddleLeft);
            AddPerkIcon(builder, definition, active);
            //name, cost, and whether the perk is active
            builder.AddLabel(definition.GetLocalizedDisplayName() + " ("
                + GetCost(definition) + ")"
                + (active ? "  " + LocHelper.GetLocalizedUI("ui_mind_reprogrammer_active") : ""));
            AttachPerkTooltip(builder.Last, definition);
            builder.AddFlexibleSpace();
            builder.AddButton(
                active
                    ? LocHelper.GetLocalizedUI("ui_mind_reprogrammer_remove")
                    : LocHelper.GetLocalizedUI("ui_mind_reprogrammer_add"),
                () =>
                {
                    if (openItem == null)
                    {
                        return;
                    }
                    // definition is the foreach variable, so each button keeps its own perk.
                    Apply(openItem, definition);
                    RebuildList();
                });
            // WithTooltip and SetInteractable act on Last, so they must follow AddButton directly.
            if (blockTooltip != null)
            {
                builder.WithTooltip(blockTooltip);
            }
            builder.Last?.SetInteractable(can);
            builder.End();
        }
    }

    //charge and cooldown lines of the item tooltip
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(MIND_REPROGRAMMER_TAG))
        {
            return;
        }

        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_mind_reprogrammer_charge", GetCharge(item)),
            true, RenderHandler.ColorPalette.LightCyan);

        int days = GetCooldown(item);
        if (days > 0)
        {
            // One day uses its own singular text.
            builder.AddLine(days == 1
                ? LocHelper.GetLocalizedMechanic("mech_mind_reprogrammer_cooldown_one")
                : LocHelper.GetLocalizedMechanic("mech_mind_reprogrammer_cooldown", days),
                true, RenderHandler.ColorPalette.LightOrange);
        }
        else
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_mind_reprogrammer_ready"),
                true, RenderHandler.ColorPalette.LightGreen);
        }

        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_mind_reprogrammer_charge_hint"),
            true, RenderHandler.ColorPalette.LightGray);
    }

    //the perk screen's own tooltip panel, retargeted while hovering
    class PerkHoverTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public StartingPerk perk;

        bool hovered;

        public void OnPointerEnter(PointerEventData eventData)
        {
            PerkUIController controller = PerkUIController.Instance;
            if (controller == null || perk == null)
            {
                return;
            }

            controller.startingPerkTooltipTitle.text = perk.GetLocalizedDisplayName();
            controller.startingPerkTooltipDescription.text = perk.GetLocalizedDescription();
            // Shows the signed cost, while the list label shows its absolute value.
            controller.startingPerkTooltipCost.text = perk.cost + " "
                + LocHelper.GetLocalizedPerkTable("perk_points");
            // Cleared so text left from the perk screen does not show.
            controller.startingPerkTooltipIncompatible.text = "";

            hovered = true;
            FollowMouse(controller);
            controller.ShowTooltip();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Release();
        }

        //a rebuild destroys the hover without an exit event ever firing
        void OnDisable()
        {
            Release();
        }

        void Update()
        {
            // The panel tracks the cursor every frame while hovered.
            if (!hovered)
            {
                return;
            }
            PerkUIController controller = PerkUIController.Instance;
            if (controller == null)
            {
                return;
            }
            FollowMouse(controller);
        }

        void Release()
        {
            // Only the element that showed the panel hides it, so disabling tiles that were not
            // hovered leaves it alone.
            if (!hovered)
            {
                return;
            }
            hovered = false;
            if (PerkUIController.Instance != null)
            {
                PerkUIController.Instance.HideTooltip();
            }
        }

        static void FollowMouse(PerkUIController controller)
        {
            if (controller.startingPerkTooltip == null)
            {
                return;
            }
            Vector3 target = UIHelper.GetTooltipPositionSimple();
            // z is kept so only the screen position moves.
            target.z = controller.startingPerkTooltip.transform.position.z;
            controller.startingPerkTooltip.transform.position = target;
        }
    }
}
