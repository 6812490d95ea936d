/*
 * Resolves a sprite for a starting perk. Start rebuilds the static dictionary from the serialized
 * list. GetIcon tries, in order, the custom UI sprite for the perk's iconKey, the dictionary entry
 * for its id, and then the "default" entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

#nullable enable
public class StartingPerkIconLoader : MonoBehaviour
{
    [SerializeField]
    private List<PerkIconEntry> perkIconList = new List<PerkIconEntry>();

    [ES3NonSerializable]
    public static Dictionary<string, Sprite> perkIcons { get; private set; } = new Dictionary<string, Sprite>();

    /// <summary>
    /// Returns null if no step finds a sprite, including when no "default" entry exists.
    /// </summary>
    public static Sprite GetIcon(StartingPerk perk)
    {
        Sprite icon = null;

        if (perk == null)
        {
            perkIcons.TryGetValue("default", out icon);
            return icon;
        }
        if (!string.IsNullOrEmpty(perk.iconKey) && CustomUIManager.Instance != null)
        {
            icon = CustomUIManager.Instance.GetSprite(perk.iconKey);
        }
        if (icon == null)
        {
            perkIcons.TryGetValue(perk.id, out icon);
        }
        if (icon == null)
        {
            perkIcons.TryGetValue("default", out icon);
        }

        return icon;
    }

    private void Start()
    {
        // Clearing first drops entries from an earlier load. Entries with empty names or null
        // sprites are skipped, and a later duplicate name overwrites an earlier one.
        perkIcons.Clear();
        foreach (PerkIconEntry iconEntry in perkIconList)
        {
            if (!string.IsNullOrEmpty(iconEntry.perkName) && iconEntry.Sprite != null)
            {
                perkIcons[iconEntry.perkName] = iconEntry.Sprite;
            }
        }
    }
}
