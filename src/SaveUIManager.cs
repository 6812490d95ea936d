/*
 * Shows the main-menu list of saves. SaveUIManager keeps a static cache of slot ids and preview
 * data, loaded lazily from the save index. It builds one SaveSlotElement row per slot that has a
 * preview, newest save first. A row's load click checks that the slot file exists, asks for
 * confirmation on a locale mismatch, then records the slot in NewGameData and starts the game.
 * Delete asks for confirmation and reopens the list. The cache outlives each opening and is
 * adjusted through UpdateCacheEntry and RemoveCacheEntry, or dropped with InvalidateCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SaveSlotElement : MonoBehaviour
{
  public TextMeshProUGUI titleTMP;
  public TextMeshProUGUI infoTMP;
  public TextMeshProUGUI dateTMP;
  public TextMeshProUGUI versionTMP;
  public Image icon;

  public int slotId;
  /// <summary>
  /// Copied from the slot's preview and compared with the current locale when loading.
  /// </summary>
  public string startLocale;

  // Use this for initialization
  void Start ()
  {
  }

  // Update is called once per frame
  void Update ()
  {
  }

  public void OnInit ()
  {
  }
  public void OnLoadClick ()
  {
    if (!ES3.FileExists (SaveFiles.Slot (slotId)))
    {
      // Stale index entry: drop it, refresh the list, and tell the player so
      // this does not happen silently
      SaveFiles.DeleteSlot (slotId);
      MainMenuUIController.Instance.saveUIManager.OpenUI ();
      MainMenuUIController.Instance.confirmPanelUIManager.OpenPanel (
        "Save file not found. The entry has been removed.", null, null, true);
      MainMenuUIController.Instance.OnAnyButtonClick ();
      return;
    }

    // An empty startLocale never prompts at all
    string currentLocale = LocHelper.GetCurrentLocaleCode ();
    if (!string.IsNullOrEmpty (startLocale) && startLocale != currentLocale)
    {
      string message = LocHelper.GetLocalizedMainMenu ("load_locale_mismatch_warning", startLocale, currentLocale);
      // On a mismatch the game loads only if the player confirms; the confirm callback calls
      // LoadSlot.
      MainMenuUIController.Instance.confirmPanelUIManager.OpenPanel (message, () => LoadSlot (), null, false);
      MainMenuUIController.Instance.OnAnyButtonClick ();
      return;
    }

    LoadSlot ();
  }

  private void LoadSlot ()
  {
    // The slot id is stored before the list closes and the game start runs.
    NewGameData.Instance.saveSlot = slotId;
    MainMenuUIController.Instance.saveUIManager.CloseUI ();
    MainMenuUIController.Instance.StartNewGameClick ();
  }

  public void OnDeleteClick ()
  {
    // Deletion waits for the player's confirmation. Afterwards OpenUI rebuilds the rows without
    // the deleted slot.
    Action onConfirm = () =>
    {
      SaveFiles.DeleteSlot (slotId);
      MainMenuUIController.Instance.saveUIManager.OpenUI ();
      MainMenuUIController.Instance.OnAnyButtonClick ();
    };

    MainMenuUIController.Instance.confirmPanelUIManager.OpenPanel (LocHelper.GetLocalizedUI ("ui_delete_save"), onConfirm, null, false);
    MainMenuUIController.Instance.OnAnyButtonClick ();
  }
}

public class SaveUIManager : MonoBehaviour
{
  public GameObject SaveSlotPrefab;
  public GameObject scrollViewContent;

  // Slot ids and their preview data, cached so the list does not re-read
  // every save; kept in step through UpdateCacheEntry and RemoveCacheEntry
  private static List<int> s_cachedSlotIds = null;
  private static readonly Dictionary<int, SavePreviewData> s_cachedPreviews = new Dictionary<int, SavePreviewData> ();

  public static void UpdateCacheEntry (int slotId, SavePreviewData data)
  {
    // When the id list has not been loaded yet, only the preview is stored. The ids then come from
    // the index on the next EnsureCacheLoaded.
    if (s_cachedSlotIds != null && !s_cachedSlotIds.Contains (slotId))
      s_cachedSlotIds.Add (slotId);
    s_cachedPreviews[slotId] = data;
  }

  public static void RemoveCacheEntry (int slotId)
  {
    // The null check allows for an id list that has not been loaded yet.
    s_cachedSlotIds?.Remove (slotId);
    s_cachedPreviews.Remove (slotId);
  }

  public static void InvalidateCache ()
  {
    // The next read reloads ids and previews from the index.
    s_cachedSlotIds = null;
    s_cachedPreviews.Clear ();
  }

  public static List<int> GetOrderedSlotIds ()
  {
    EnsureCacheLoaded ();
    // Ids without a preview are dropped. The rest are sorted newest first by lastSaveDateTime, so
    // a save made today lists above one from last week.
    return s_cachedSlotIds
      .Where (id => s_cachedPreviews.ContainsKey (id))
      .OrderByDescending (id => s_cachedPreviews[id].lastSaveDateTime)
      .ToList ();
  }

  public static SavePreviewData GetPreview (int slotId)
  {
    EnsureCacheLoaded ();
    // Returns null when the slot has no preview.
    return s_cachedPreviews.TryGetValue (slotId, out SavePreviewData p) ? p : null;
  }

  public void OpenUI ()
  {
    // Old rows are destroyed before the new ones are built.
    Reset ();
    gameObject.SetActive (true);

    EnsureCacheLoaded ();
    PopulateSlots ();
  }
  public void CloseUI ()
  {
    gameObject.SetActive (false);
    MainMenuUIController.Instance.OnAnyButtonClick ();
    MainMenuUIController.Instance.darknessOverlay.gameObject.SetActive (false);
  }

  public void Reset ()
  {
    for (int i = scrollViewContent.transform.childCount - 1; i >= 0; i--)
    {
      Destroy (scrollViewContent.transform.GetChild (i).gameObject);
    }
  }

  private static void EnsureCacheLoaded ()
  {
    // Loads once and is reused until InvalidateCache.
    if (s_cachedSlotIds != null) return;

    s_cachedSlotIds = SaveFiles.IndexLoad<List<int>> ("activeSaveSlotId", new List<int> ());

    foreach (var slotId in s_cachedSlotIds)
    {
      // A preview already cached, for example through UpdateCacheEntry, is kept rather than read
      // again.
      if (!s_cachedPreviews.ContainsKey (slotId))
      {
        var preview = SaveFiles.IndexLoad<SavePreviewData> ("preview_" + slotId, null);
        // A slot with no stored preview stays out of the dictionary and so gets no row.
        if (preview != null) s_cachedPreviews[slotId] = preview;
      }
    }
  }

  private void PopulateSlots ()
  {
    foreach (int slot in GetOrderedSlotIds ())
    {
      if (!s_cachedPreviews.TryGetValue (slot, out SavePreviewData previewData))
        continue;

      SaveSlotElement newSlot = Instantiate (SaveSlotPrefab, scrollViewContent.transform).GetComponent<SaveSlotElement> ();
      newSlot.slotId = slot;
      newSlot.startLocale = previewData.startLocale;
      newSlot.versionTMP.text = previewData.version;
      // Day/month/year with a 24-hour clock.
      newSlot.dateTMP.text = previewData.lastSaveDateTime.ToString ("dd/MM/yyyy HH:mm:ss");

      // Plain text is set first, so it remains if the localized pass below throws.
      newSlot.titleTMP.text = previewData.startName;
      newSlot.infoTMP.text = previewData.credit.ToString ();

      try
      {
        newSlot.titleTMP.text = previewData.startName + " (" + LocHelper.GetLocalizedMechanic ("mech_day_label", previewData.dayCount) + ")";
        newSlot.infoTMP.text = LocHelper.GetLocalizedUI ("network_ui_cost", previewData.credit);

        newSlot.icon.sprite = IconProvider.Instance != null ? IconProvider.Instance.GetIcon (previewData.startType, previewData.startScenarioId) : null;
        // A modded start with no provider icon falls back to its scenario's iconKey through
        // CustomUIManager.
        if (newSlot.icon.sprite == null && previewData.startType == NewGameData.StartType.MODDED)
        {
          var scenario = StartingScenario.Get (previewData.startScenarioId);
          if (scenario != null && !string.IsNullOrEmpty (scenario.iconKey) && CustomUIManager.Instance != null)
          {
            newSlot.icon.sprite = CustomUIManager.Instance.GetSprite (scenario.iconKey);
          }
        }
      }
      catch (Exception ex)
      {
        // The row stays in the list with whatever was filled in before the exception.
        Debug.LogError ("[SaveUIManager] Slot " + slot + " row could not be fully filled, showing it with plain text: " + ex);
      }
    }
  }

  /// <summary>
  /// Wired to the Repair button on the SaveUI. Unlike OpenUI, this sweeps the
  /// disk for save files the index has lost and re-lists the rows when any
  /// were found.
  /// </summary>
  public void DiscoverSaves ()
  {
    EnsureCacheLoaded ();
    var found = SaveFiles.ScanAndRegisterOrphans ();
    Debug.Log ("[SaveUIManager] DiscoverSaves registered " + found.Count + " save file(s)");
    // Rows are rebuilt only when the scan registered at least one file.
    if (found.Count > 0)
    {
      Reset ();
      PopulateSlots ();
    }
  }
}
