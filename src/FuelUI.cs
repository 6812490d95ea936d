/*
 * Shows a plasma cell item's appearance by enabling child objects looked up from string tags on
 * the item. Key-and-object lists edited in the inspector are turned into dictionaries in Awake.
 * OnInit hides everything, then enables the objects whose keys match the item's tags, and unknown
 * or missing keys are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class FuelUI : MonoBehaviour {

    /// <summary>
    /// Built from the serialized lists in Awake and null until then, so OnInit depends on Awake
    /// having run.
    /// </summary>
    private Dictionary<string, GameObject> colorDictionary;
    private Dictionary<string, GameObject> logoDictionary;
    private Dictionary<string, GameObject> conditionDictionary;
    private Dictionary<string, GameObject> sealDictionary;

    [SerializeField]
    private List<StringGameObjectPair> color = new List<StringGameObjectPair>();
    [SerializeField]
    private List<StringGameObjectPair> logo = new List<StringGameObjectPair>();
    [SerializeField]
    private List<StringGameObjectPair> condition = new List<StringGameObjectPair>();
    [SerializeField]
    private List<StringGameObjectPair> seal = new List<StringGameObjectPair>(); 

    public TextMeshProUGUI bottomSerial;
    private void Awake() {
        InitializeDictionary();
    }

    private void InitializeDictionary() {
        colorDictionary = new Dictionary<string, GameObject>();
        foreach(var pair in color) {
            // The first pair with a given key wins and later duplicates are skipped, since
            // Dictionary.Add would throw on a repeated key.
            if(!colorDictionary.ContainsKey(pair.Key)) {
                colorDictionary.Add(pair.Key, pair.Value);
            }
        }

        logoDictionary = new Dictionary<string, GameObject>();
        foreach(var pair in logo) {
            if(!logoDictionary.ContainsKey(pair.Key)) {
                logoDictionary.Add(pair.Key, pair.Value);
            }
        }

        conditionDictionary = new Dictionary<string, GameObject>();
        foreach(var pair in condition) {
            if(!conditionDictionary.ContainsKey(pair.Key)) {
                conditionDictionary.Add(pair.Key, pair.Value);
            }
        }

        sealDictionary = new Dictionary<string, GameObject>();
        foreach(var pair in seal) {
            if(!sealDictionary.ContainsKey(pair.Key)) {
                sealDictionary.Add(pair.Key, pair.Value);
            }
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void EnableGameObject(Dictionary<string, GameObject> dict, string key) {
        // A null key, or one with no entry, is ignored, so an item tag with an unexpected value
        // simply leaves that part hidden.
        if(key != null && dict.ContainsKey(key)) {
            dict[key].SetActive(true);
        }
    }

    public void OnInit(GameItem gameItem) {
        if(!gameItem.IsTag("PLASMA_CELL_TAG")) return;
        DisableAll();
        EnableGameObject(colorDictionary, gameItem.GetTagReadonly("PLASMA_COLOR").GetString());
        // All four casing tags look up the same condition dictionary, so several condition
        // overlays can be visible together.
        EnableGameObject(conditionDictionary, gameItem.GetTagReadonly("PLASMA_CASING_CONDITION_CRACK").GetString());
        EnableGameObject(conditionDictionary, gameItem.GetTagReadonly("PLASMA_CASING_CONDITION_WEAR").GetString());
        EnableGameObject(conditionDictionary, gameItem.GetTagReadonly("PLASMA_CASING_CONDITION_UNCOVERED").GetString());
        EnableGameObject(conditionDictionary, gameItem.GetTagReadonly("PLASMA_CASING_CONDITION_REINFORCED").GetString());
        EnableGameObject(sealDictionary, gameItem.GetTagReadonly("PLASMA_SEAL").GetString());
    }

    public void DisableAll() {
        // Walks the serialized lists rather than the dictionaries, so objects under duplicate keys
        // are hidden as well.
        foreach(var pair in(color)) {
            pair.Value.SetActive(false);
        }

        foreach(var pair in logo) {
            pair.Value.SetActive(false);
        }

        foreach(var pair in condition) {
            pair.Value.SetActive(false);
        }

        foreach(var pair in seal) {
            pair.Value.SetActive(false);
        }

        bottomSerial.text = "";
    }

    /// <summary>
    /// Unity does not serialize Dictionary fields, so this pair class lets the key-to-object
    /// mappings be edited as lists in the inspector.
    /// </summary>
    [Serializable]
    public class StringGameObjectPair {
        public string Key;
        public GameObject Value;
    }
    
}
