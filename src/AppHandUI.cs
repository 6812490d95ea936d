/*
 * Shows the hand model that matches a hand item's tags by switching child GameObjects on and off.
 * OnInit first hides every object in all twelve inspector lists. It then uses the material tag to
 * pick one set of four lists. The condition, addon and interface tags turn into indexes into that
 * set. EnableAt bounds-checks each activation, so lists that are short or hold empty slots never
 * throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppHandUI : MonoBehaviour {
    [Header("Steel Hands")]
    public List<GameObject> steelHands;
    public List<GameObject> steelAddons;
    public List<GameObject> steelFullInterfaces;
    public List<GameObject> steelSymbolInterfaces;

    [Header("Carbon Hands")]
    public List<GameObject> carbonHands;
    public List<GameObject> carbonAddons;
    public List<GameObject> carbonFullInterfaces;
    public List<GameObject> carbonSymbolInterfaces;

    [Header("Gold Hands")]
    public List<GameObject> goldHands;
    public List<GameObject> goldAddons;
    public List<GameObject> goldFullInterfaces;
    public List<GameObject> goldSymbolInterfaces;

    void Start() {
    }

    void Update() {
    }

    public void OnInit(GameItem gameItem) {
        // Items without HAND_TAG return before DisableAll runs, so whatever was visible before
        // stays visible.
        if (!gameItem.IsTag("HAND_TAG")) return;

        // désactiver tout au départ
        DisableAll();

        string material = gameItem.GetTagReadonly("HAND_MATERIAL").GetString(); // "C_STEEL" | "CARBON_COMPOSITE" | "GOLD_PLATED"
        string iface = gameItem.GetTagReadonly("HAND_INTERFACE").GetString();       // "EMG" | "EMG_PLUS" | "NEURAL"
        string mark = gameItem.GetTagReadonly("HAND_INTERFACE_MARKING").GetString();// "SYMBOL" | "FULL"
        string cond = gameItem.GetTagReadonly("HAND_CONDITION").GetString();        // "BRAND_NEW" | "WEAR" | "DAMAGE"
        string armored = gameItem.GetTagReadonly("HAND_ADDON_ARMORED").GetString(); // "ARMORED"
        string bladed = gameItem.GetTagReadonly("HAND_ADDON_BLADED").GetString();  // "BLADED"

        // sélectionner les listes selon le material
        List<GameObject> handList, addonList, fullIfaceList, symIfaceList;
        // Any material other than the two checked strings falls through to the steel lists,
        // including an empty or unexpected value.
        if (material == "GOLD_PLATED") {
            handList = goldHands; addonList = goldAddons; fullIfaceList = goldFullInterfaces; symIfaceList = goldSymbolInterfaces;
        } else if (material == "CARBON_COMPOSITE") {
            handList = carbonHands; addonList = carbonAddons; fullIfaceList = carbonFullInterfaces; symIfaceList = carbonSymbolInterfaces;
        } else { // default
            handList = steelHands; addonList = steelAddons; fullIfaceList = steelFullInterfaces; symIfaceList = steelSymbolInterfaces;
        }

        // index du main selon la condition
        int handIdx = 0;                  // default = BRAND_NEW
        // The index means brand new 0, wear 1, damage 2, so each hand list must be ordered that
        // way. Any other condition value shows slot 0.
        if (cond == "WEAR")   handIdx = 1;
        else if (cond == "DAMAGE") handIdx = 2;

        // activer le bon main
        EnableAt(handList, handIdx);

        // addons
        if (armored == "ARMORED") EnableAt(addonList, 0);
        // These are two separate ifs, so armored (slot 0) and bladed (slot 1) can both be active
        // at the same time.
        if (bladed == "BLADED") EnableAt(addonList, 1);

        // interface index
        int ifaceIdx = -1;
        // An unrecognised interface leaves ifaceIdx at -1, and no interface object is shown at
        // all. Example: CARBON_COMPOSITE, DAMAGE, NEURAL and SYMBOL enable carbonHands[2] and
        // carbonSymbolInterfaces[2].
        if (iface == "EMG") ifaceIdx = 0;
        else if (iface == "EMG_PLUS") ifaceIdx = 1;
        else if (iface == "NEURAL") ifaceIdx = 2;

        if (ifaceIdx >= 0) {
            // Only the exact string SYMBOL picks the symbol list; every other marking value uses
            // the full-interface list.
            if (mark == "SYMBOL") EnableAt(symIfaceList, ifaceIdx);
            else /* FULL */      EnableAt(fullIfaceList, ifaceIdx);
        }
    }

    private void EnableAt(List<GameObject> list, int idx) {
        // A null list, a negative index, an index past the end, or a null slot all return without
        // doing anything.
        if (list == null || idx < 0 || idx >= list.Count) return;
        if (list[idx] != null) list[idx].SetActive(true);
    }

    /// <summary>
    /// Every material's lists are cleared, not just the current one, so re-running OnInit with a
    /// different material leaves no leftover parts from the old one.
    /// </summary>
    private void DisableAll() {
        DisableList(steelHands); DisableList(steelAddons); DisableList(steelFullInterfaces); DisableList(steelSymbolInterfaces);
        DisableList(carbonHands); DisableList(carbonAddons); DisableList(carbonFullInterfaces); DisableList(carbonSymbolInterfaces);
        DisableList(goldHands); DisableList(goldAddons); DisableList(goldFullInterfaces); DisableList(goldSymbolInterfaces);
    }

    private void DisableList(List<GameObject> list) {
        if (list == null) return;
        foreach (var go in list) if (go != null) go.SetActive(false);
    }
}
