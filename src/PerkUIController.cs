/*
 * Runs the starting-perk picker. Start fills the available container with one element per
 * StartingPerkList perk. SelectPerk and DeselectPerk move elements between the available and
 * selected containers, keep running totals of count, points and slot bonuses, and keep
 * NewGameData.Instance.startingPerks in step. OnChange repaints the counters, their colours, the
 * start button and each available element's background after every change. The tooltip follows the
 * pointer in Update and is reparented to a dock while shown; it is restored on hide or when the
 * letterbox canvas goes away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class PerkUIController : MonoBehaviour
{
  /// <summary>
  /// Base slot cap. Each selected perk's maxSlot is added to it, and removed again on deselect.
  /// </summary>
  int maxPerkCount = 4;
  /// <summary>
  /// Fixed cap on total perk cost.
  /// </summary>
  int maxPerkPoint = 3;
  public GameObject ui;
  public GameObject availablePerks;
  public GameObject selectedPerks;
  public GameObject perkElementPrefab;
  public TextMeshProUGUI pointCount;
  public TextMeshProUGUI slotCounter;
  int currentPerkPoint;
  int currentPerkCount;
  public static PerkUIController Instance { get; private set; }
  public Color green;
  public Color red;
  public Color orange;
  public Button startButton;

  public GameObject startingPerkTooltip;

  public RectTransform startingPerkTooltipRect;

  public TextMeshProUGUI startingPerkTooltipTitle;
  public TextMeshProUGUI startingPerkTooltipDescription;
  public TextMeshProUGUI startingPerkTooltipCost;
  public TextMeshProUGUI startingPerkTooltipIncompatible;

  public Sprite normalBackground;
  public Sprite disabledBackground;

  public GameObject perkBlocker;
  public bool isFirstRun;

  // Where the tooltip goes while it is on screen when there is no letterbox
  // dock root to put it under.
  [NonSerialized] public Transform tooltipHost;

  // Set while the tooltip sits under a dock, so HideTooltip can put it back
  // where it came from.
  private Transform tooltipHomeParent;
  private int tooltipHomeSiblingIndex;
  private Vector3 tooltipHomeLocalScale;
  private bool tooltipDocked;

  void Awake ()
  {
    // A second instance destroys itself and returns before subscribing. That is why OnDestroy only
    // unsubscribes for the live Instance.
    if (Instance != null && Instance != this)
    {
      Destroy (gameObject);
      return;
    }
    Instance = this;
    LetterboxManager.LayoutChanged += OnLetterboxLayoutChanged;
  }

  void OnDestroy ()
  {
    if (Instance == this)
      LetterboxManager.LayoutChanged -= OnLetterboxLayoutChanged;
  }

  void Start ()
  {
    // Elements are built only in the main menu and only when the container exists.
    if (!NewGameData.Instance.isInMainMenu || availablePerks == null) return;
    StartingPerkList.InitStartingPerk ();
    foreach (var perk in StartingPerkList.Perks)
    {
      GameObject perkElementObj = Instantiate (perkElementPrefab, availablePerks.transform);
      StartingPerkElement perkElement = perkElementObj.GetComponent<StartingPerkElement> ();
      perkElement.perk = perk;
      perkElement.id = perk.id;
    }

    // The first OnChange shows 0/3 points and 0/4 slots and sorts the list.
    OnChange ();
  }

  void Update ()
  {
    // Moves the tooltip only while the element's static showTooltip flag is set and the tooltip is
    // active.
    if (!StartingPerkElement.showTooltip) return;
    if (startingPerkTooltip == null || !startingPerkTooltip.activeSelf) return;

    Vector3 pos = UIHelper.GetTooltipPositionSimple ();
    // The current z is kept, so only x and y follow the pointer.
    pos.z = startingPerkTooltip.transform.position.z;
    startingPerkTooltip.transform.position = pos;
  }
  public void OpenUI ()
  {
    ui.SetActive (true);
    // Refreshes the counter text only; colours are left as OnChange set them.
    if (pointCount != null)
      pointCount.text = LocHelper.GetLocalizedMainMenu ("main_perk_points_used", new object[] { currentPerkPoint, maxPerkPoint });
    if (slotCounter != null)
      slotCounter.text = LocHelper.GetLocalizedMainMenu ("main_perk_count", new object[] { currentPerkCount, maxPerkCount });
    // A missing totalRunCount reads as 0, which counts as a first run and shows the blocker.
    isFirstRun = SaveFiles.IndexLoad<int> ("totalRunCount", 0) == 0;
    if (perkBlocker != null)
      perkBlocker.SetActive (isFirstRun);
  }

  public void CloseUI ()
  {
    ui.SetActive (false);
    MainMenuUIController.Instance.darknessOverlay.gameObject.SetActive (false);
    NewGameSpecializationUI.Open ();
    MainMenuUIController.Instance.OnAnyButtonClick ();
  }

  public void HideUI ()
  {
    ui.SetActive (false);
  }

  public void Reset ()
  {
  }

  public void SelectPerk (StartingPerkElement perk)
  {
    perk.transform.SetParent (selectedPerks.transform);

    NewGameData.Instance.startingPerks.Add (perk.perk);
    currentPerkCount++;
    // Example: a perk with cost 2 and maxSlot 1 makes the count 1, points 2 and the slot cap 5.
    // DeselectPerk undoes each change exactly.
    currentPerkPoint += perk.perk.cost;
    maxPerkCount += perk.perk.maxSlot;
    OnChange ();
  }

  public void DeselectPerk (StartingPerkElement perk)
  {
    perk.transform.SetParent (availablePerks.transform);
    NewGameData.Instance.startingPerks.Remove (perk.perk);
    currentPerkCount--;
    currentPerkPoint -= perk.perk.cost;
    maxPerkCount -= perk.perk.maxSlot;
    OnChange ();
  }

  public void OnChange ()
  {
    pointCount.text = LocHelper.GetLocalizedMainMenu ("main_perk_points_used", new object[] { currentPerkPoint, maxPerkPoint });
    slotCounter.text = LocHelper.GetLocalizedMainMenu ("main_perk_count", new object[] { currentPerkCount, maxPerkCount });

    // Strictly over the cap is red, so exactly 3/3 stays green. The slot counter follows the same
    // rule.
    if (currentPerkPoint > maxPerkPoint)
    {
      pointCount.color = red;
    }
    else
    {
      pointCount.color = green;
    }

    if (currentPerkCount > maxPerkCount)
    {
      slotCounter.color = red;
    }
    else
    {
      slotCounter.color = green;
    }

    if (CanStart ())
    {
      startButton.interactable = true;
    }
    else
    {
      startButton.interactable = false;
    }

    // Only the available container is re-sorted.
    SortPerkContainer (availablePerks);

    foreach (Transform child in availablePerks.transform)
    {
      if (child.TryGetComponent<StartingPerkElement> (out var perkElement))
      {
        // Each available element gets the normal or disabled background according to its own
        // CanSelect.
        perkElement.background.sprite = perkElement.CanSelect () ? normalBackground : disabledBackground;
      }
    }
  }

  public bool CanStart ()
  {
    // Both limits must hold. Example: 5 perks against a cap of 4 returns false even with points to
    // spare.
    if (currentPerkCount <= maxPerkCount && currentPerkPoint <= maxPerkPoint)
    {
      return true;
    }
    return false;
  }

  public void ShowTooltip ()
  {
    if (startingPerkTooltip == null) return;

    // Lifted to a dock root so the tooltip is not left sitting in a black bar
    // when the backdrop is letterboxed; once docked it goes on top.
    DockTooltip ();
    if (tooltipDocked)
      startingPerkTooltip.transform.SetAsLastSibling ();

    startingPerkTooltip.SetActive (true);
  }

  public void HideTooltip ()
  {
    if (startingPerkTooltip == null) return;
    RestoreTooltipFromDock ();
    startingPerkTooltip.SetActive (false);
  }

  // Docks the tooltip under the first of the two parents that is set: the
  // shared letterbox root, or this controller's own host.
  private void DockTooltip ()
  {
    // Prevents a second call from overwriting the saved home with the dock.
    if (tooltipDocked) return;

    Transform dock = LetterboxManager.DockRoot;
    if (dock == null)
      dock = tooltipHost;
    // With no dock the tooltip stays under its home parent and tooltipDocked stays false, so
    // ShowTooltip does not move it to the top.
    if (dock == null) return;

    Transform t = startingPerkTooltip.transform;
    // Parent, sibling index and scale are recorded so RestoreTooltipFromDock can undo the move.
    tooltipHomeParent = t.parent;
    tooltipHomeSiblingIndex = t.GetSiblingIndex ();
    tooltipHomeLocalScale = t.localScale;

    // worldPositionStays keeps the tooltip where it appears on screen.
    t.SetParent (dock, worldPositionStays: true);
    FlattenTooltipZ (t);
    tooltipDocked = true;
  }

  // Puts the tooltip back where it started, at the home sibling index and
  // local scale it came from, and flattens its z again.
  private void RestoreTooltipFromDock ()
  {
    if (!tooltipDocked) return;
    // The flag is cleared before the early returns, so a lost home parent or an unloaded scene
    // still leaves the tooltip marked as undocked.
    tooltipDocked = false;
    if (startingPerkTooltip == null || tooltipHomeParent == null) return;
    if (!startingPerkTooltip.scene.isLoaded) return;

    Transform t = startingPerkTooltip.transform;
    t.SetParent (tooltipHomeParent, worldPositionStays: true);
    t.SetSiblingIndex (tooltipHomeSiblingIndex);
    t.localScale = tooltipHomeLocalScale;
    FlattenTooltipZ (t);
  }

  private static void FlattenTooltipZ (Transform tooltip)
  {
    // Local z is zeroed after each reparent, because keeping the world position carries a z offset
    // into the new parent's space.
    Vector3 local = tooltip.localPosition;
    local.z = 0f;
    tooltip.localPosition = local;
  }

  // The docked tooltip is only hidden and put back home once the letterbox
  // canvas really is gone.
  private void OnLetterboxLayoutChanged ()
  {
    if (tooltipDocked && LetterboxManager.DockCanvas == null)
    {
      // Clearing the flag also stops Update from moving the tooltip.
      StartingPerkElement.showTooltip = false;
      HideTooltip ();
    }
  }

  void SortPerkContainer (GameObject container)
  {
    List<StartingPerkElement> perks = new List<StartingPerkElement> ();
    foreach (Transform child in container.transform)
    {
      var element = child.GetComponent<StartingPerkElement> ();
      if (element != null)
      {
        perks.Add (element);
      }
    }

    // Higher cost first, then lower id. Example: (cost 3, id 5), (1, 2), (3, 1) sorts to (3, 1),
    // (3, 5), (1, 2).
    perks.Sort ((a, b) =>
    {
      int costComparison = b.perk.cost.CompareTo (a.perk.cost);
      if (costComparison != 0)
      {
        return costComparison;
      }
      return a.id.CompareTo (b.id);
    });

    for (int i = 0; i < perks.Count; i++)
    {
      // Sibling order is what the container's children are shown in.
      perks[i].transform.SetSiblingIndex (i);
    }
  }
}
