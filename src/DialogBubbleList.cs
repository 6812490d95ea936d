/*
 * Maps string keys to sprites assigned in the Inspector. Awake copies the serialized list into a
 * dictionary, and GetSprite and IsContainKey read only from that dictionary, so neither can be
 * used before Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogBubbleList : MonoBehaviour
{
    [System.Serializable]
    public class SpriteEntry
    {
        public string key;
        public Sprite sprite;
    }
    [SerializeField]
    List<SpriteEntry> spriteEntries = new List<SpriteEntry>();
    [HideInInspector]
    public  Dictionary<string, Sprite> spriteDictionary;

    private void Awake()
    {
        InitializeDictionary();
    }

    void InitializeDictionary()
    {
        spriteDictionary = new Dictionary<string, Sprite>();
        foreach (var entry in spriteEntries)
        {
            if (!string.IsNullOrEmpty(entry.key) && entry.sprite != null)
            {
                // On duplicate keys the first entry wins; later ones are logged and dropped.
                if (!spriteDictionary.ContainsKey(entry.key))
                {
                    spriteDictionary.Add(entry.key, entry.sprite);
                }
                else
                {
                    Debug.LogWarning($"Duplicate key detected: {entry.key}. Entry skipped.");
                }
            }
            else
            {
                Debug.LogWarning("Invalid sprite entry. Ensure all keys and sprites are assigned.");
            }
        }
    }

    public Sprite GetSprite(string key)
    {
        // A null key makes TryGetValue throw instead of falling back.
        if (spriteDictionary.TryGetValue(key, out Sprite sprite))
        {
            return sprite;
        }
        // Fall back to the default sprite
        Debug.LogWarning($"Sprite Value not found for key in Dict: {key}");
        // The fallback needs an entry keyed "default"; without one the indexer throws
        // KeyNotFoundException.
        return spriteDictionary["default"];
        
    }

    public bool IsContainKey(string key)
    {
        if (spriteDictionary.ContainsKey(key))
        {
            return true;
        } 


        return false;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
