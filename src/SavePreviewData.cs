/*
 * Summary of a save slot for display, stored through ES3 attributes. GenerateData builds one from
 * the live PlayerStore and StoreStation singletons, CloneForSlot copies it under another slot id,
 * and GetDisplayName picks the title to show.
 */
using UnityEngine;
using TMPro;

public class SavePreviewData 
{

    [ES3Serializable]
    public int slotId;

    [ES3Serializable]
    public int credit;

    [ES3Serializable]
    public int dayCount;

    [ES3Serializable]
    public System.DateTime lastSaveDateTime;

    [ES3Serializable]
    public string startName;

    [ES3Serializable]
    public string version;

    [ES3Serializable]
    public NewGameData.StartType startType;

    [ES3Serializable]
    public string startScenarioId;

    [ES3Serializable]
    public string startLocale;

    [ES3Serializable]
    public string customName;

    public string GetDisplayName()
    {
        // A custom name set by the player wins; otherwise the title is derived again from the
        // start type and scenario id rather than read from startName.
        if (!string.IsNullOrEmpty(customName))
            return customName;
        return NewGameData.GetStartDisplayName(startType, startScenarioId);
    }

    public SavePreviewData CloneForSlot(int newSlotId)
    {
        // Copies each field one by one and changes only slotId, so a newly added field must be
        // listed here too or it is lost on the copy.
        return new SavePreviewData
        {
            slotId = newSlotId,
            credit = credit,
            dayCount = dayCount,
            lastSaveDateTime = lastSaveDateTime,
            startName = startName,
            version = version,
            startType = startType,
            startScenarioId = startScenarioId,
            startLocale = startLocale,
            customName = customName,
        };
    }

    public static SavePreviewData GenerateData(){
        // Snapshot of the running game taken at call time. customName is not set, so it stays null
        // and GetDisplayName falls back to the start-based title.
        return new SavePreviewData
        {
            slotId = PlayerStore.Instance.saveSlotId,
            credit = PlayerStore.Instance.playerCash,
            dayCount = StoreStation.Instance.dayCounter,
            lastSaveDateTime = System.DateTime.Now,
            startName = NewGameData.GetStartDisplayName(PlayerStore.Instance.startType),
            version = PlayerStore.VERSION,
            startType = PlayerStore.Instance.startType,
            startScenarioId = PlayerStore.Instance.startScenarioId,
            startLocale = PlayerStore.Instance.startLocale,
        };
    }

}
