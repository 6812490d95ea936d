/*
 * Drives one perk tile in the main-menu perk picker. A click toggles selection through
 * PerkUIController, and selection is refused when an already-picked perk lists this id as
 * incompatible. Hovering fills and shows one shared tooltip. While the static showTooltip flag is
 * set, every tile's Update moves that tooltip to the pointer position. Start sets the icon sprite
 * and tints it by perk type.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#nullable enable

public class StartingPerkElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public string id;
    public bool isSelected;
    public Image icon;
    public Image background;
    public StartingPerk perk;
    public static bool showTooltip;

    /// <summary>
    /// Clicks do nothing outside the main menu or during the first run.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!NewGameData.Instance.isInMainMenu) return;
        if (PerkUIController.Instance.isFirstRun) return;
        MainMenuUIController.Instance.OnAnyButtonClick();
        if (isSelected)
        {
            PerkUIController.Instance.DeselectPerk(this);
            isSelected = false;
        }
        else if (CanSelect())
        {
            PerkUIController.Instance.SelectPerk(this);
            isSelected = true;
        }
    }

    public bool CanSelect()
    {
        // Only the picked perks' incompatiblePerks lists are checked against this id. This perk's
        // own list is not consulted.
        foreach (StartingPerk alreadyPickedPerk in NewGameData.Instance.startingPerks)
        {
            if (alreadyPickedPerk.incompatiblePerks.Contains(id))
            {
                return false;
            }
        }
        return true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        StartingPerkElement.showTooltip = true;
        this.SetTooltipContent(perk);
        PerkUIController.Instance.ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StartingPerkElement.showTooltip = false;
        PerkUIController.Instance.HideTooltip();
    }

    private void Start()
    {
        icon.sprite = StartingPerkIconLoader.GetIcon(perk);
        if (perk.type == StartingPerk.StartingPerkType.POSITIVE)
        {
            icon.color = PerkUIController.Instance.green;
        }
        else if (perk.type == StartingPerk.StartingPerkType.NEGATIVE)
        {
            icon.color = PerkUIController.Instance.red;
        }
        else if (perk.type == StartingPerk.StartingPerkType.NEUTRAL)
        {
            icon.color = PerkUIController.Instance.orange;
        }
    }

    private void Update()
    {
        // The flag is static, so every tile repositions the same tooltip each frame while any tile
        // is hovered. The tooltip's own z is kept.
        if (StartingPerkElement.showTooltip)
        {
            Vector3 position = UIHelper.GetTooltipPositionSimple();
            position.z = PerkUIController.Instance.startingPerkTooltip.transform.position.z;
            PerkUIController.Instance.startingPerkTooltip.transform.position = position;
        }
    }

    public void SetTooltipContent(StartingPerk perk)
    {
        PerkUIController.Instance.startingPerkTooltipTitle.text = perk.GetLocalizedDisplayName();
        PerkUIController.Instance.startingPerkTooltipDescription.text = perk.GetLocalizedDescription();
        PerkUIController.Instance.startingPerkTooltipCost.text = 
            perk.cost + " " + LocHelper.GetLocalizedPerkTable("perk_points");
        // The incompatible-perks line is always cleared here.
        PerkUIController.Instance.startingPerkTooltipIncompatible.text = "";
    }
}
