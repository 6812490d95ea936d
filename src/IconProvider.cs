using System.Collections.Generic;
using UnityEngine;

// Singleton that maps a start scenario ID to its row icon. Icons are
// authored on the component:
//   - The 12 legacy scenarios keep their named per-type fields (assigned
//     in the inspector).
//   - Other scenarios get an entry in the "Scenario Icons" list, keyed
//     by scenario id.
public class IconProvider : MonoBehaviour
{
    public static IconProvider Instance { get; private set; }

    public UnityEngine.Sprite apprentice;
    public UnityEngine.Sprite junker;
    public UnityEngine.Sprite waterMerchant;
    public UnityEngine.Sprite fence;
    public UnityEngine.Sprite farmer;
    public UnityEngine.Sprite gunsmith;
    public UnityEngine.Sprite chemist;
    public UnityEngine.Sprite organTrader;
    public UnityEngine.Sprite rockBottom;
    public UnityEngine.Sprite streetFoodVendor;
    public UnityEngine.Sprite rancher;
    public UnityEngine.Sprite aquafarmer;

    // Scenarios without a named field above, keyed by scenario id.
    // An entry here also overrides a legacy field if both are set.
    [Tooltip("Icons by StartingScenario id, for scenarios without a field below "
             + "(and overriding one if both are set).")]
    public System.Collections.Generic.List<ScenarioIconEntry> scenarioIcons
        = new System.Collections.Generic.List<ScenarioIconEntry>();

    [System.Serializable]
    public struct ScenarioIconEntry
    {
        public string scenarioId;
        public UnityEngine.Sprite sprite;
    }

    private void Awake()
    {
        // Only the first instance survives. A later one destroys its GameObject.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    // Icon for a scenario id: the Scenario Icons entry wins, then the
    // legacy named field for its start type, then null.
    public UnityEngine.Sprite GetIcon(string scenarioId)
    {
        // A null or empty id returns null without any lookup.
        if (string.IsNullOrEmpty(scenarioId)) return null;

        // The first matching entry with a sprite wins. Entries with no sprite are skipped, so they
        // fall through to the legacy field.
        foreach (var entry in scenarioIcons)
            if (entry.scenarioId == scenarioId && entry.sprite != null)
                return entry.sprite;

        // In this overload an unknown id gives null, with no fallback to a start type.
        StartingScenario def = StartingScenario.Get(scenarioId);
        if (def == null) return null;

        return GetLegacyIcon(def.startType);
    }

    // Resolves by scenario id first, then falls back to the start type.
    public UnityEngine.Sprite GetIcon(NewGameData.StartType startType, string scenarioId)
    {
        // When the resolved id gives no sprite, the start type's own field is used.
        UnityEngine.Sprite byScenario = GetIcon(StartingScenario.ResolveId(startType, scenarioId));
        return byScenario != null ? byScenario : GetLegacyIcon(startType);
    }

    // Overload for callers that only have a start type.
    public UnityEngine.Sprite GetIcon(NewGameData.StartType startType)
    {
        return GetIcon(startType, null);
    }

    private UnityEngine.Sprite GetLegacyIcon(NewGameData.StartType startType)
    {
        // Some field names differ from the enum names, and this switch is the only link between
        // them. Unlisted types give null.
        switch (startType)
        {
            case NewGameData.StartType.APPRENTICE:          return apprentice;
            case NewGameData.StartType.SCAV:                return junker;
            case NewGameData.StartType.WATER_MERCHANT:      return waterMerchant;
            case NewGameData.StartType.FENCE:               return fence;
            case NewGameData.StartType.FARMER:              return farmer;
            case NewGameData.StartType.GUNSMITH:            return gunsmith;
            case NewGameData.StartType.DRUG_DEALER:         return chemist;
            case NewGameData.StartType.ORGAN_TRADER:        return organTrader;
            case NewGameData.StartType.ROCK_BOTTOM:         return rockBottom;
            case NewGameData.StartType.STREET_FOOD_VENDOR:  return streetFoodVendor;
            case NewGameData.StartType.RANCHER:             return rancher;
            case NewGameData.StartType.AQUAFARMER:          return aquafarmer;
            default:                                        return null;
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
