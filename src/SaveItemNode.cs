/*
 * Keeps one item's saved data in a form Unity can serialize. The tag dictionary in itemState is
 * flattened into two parallel lists before Unity writes the object, and rebuilt into a fresh
 * TagSystem after Unity reads it back.
 */
using System.Collections.Generic;
using System;

[System.Serializable]
public class SaveItemNode : UnityEngine.ISerializationCallbackReceiver
{
    public string identifier;
    public int unitCount;
    public long uuid;
    public List<string> itemTypes = new List<string>();
    public TagSystem itemState;

    public long unitBaseValue;
    public long unitValue;
    public long lateUnitValue;
    public long backupUnitValue;
    public string spriteAtlasPath;
    public string spritePath;

    public List<long> childItems = new List<long>();
    public List<int> childItemInventoryNode = new List<int>();

    public GridShapeBuilder itemShape;
    public GridShapeBuilder itemModifiedShape;
    public string itemType;
    public string name;
    public string shortDescription;
    public string flavorText;
    public int uniqueId;
    /// <summary>
    /// Parallel lists: entry i of _keys names the tag whose state is entry i of _values. Both are
    /// cleared and refilled on every serialization.
    /// </summary>
    [UnityEngine.SerializeField] List<string> _keys = new List<string>();
    [UnityEngine.SerializeField] List<TagState> _values = new List<TagState>();

    public GameItem tempLink;

    public void OnBeforeSerialize()
    {
        _keys.Clear();
        _values.Clear();
        foreach (KeyValuePair<string, TagState> kvp in itemState.dict)
        {
            TagState ts = kvp.Value;
            // A tag whose fields are all zero, false or empty is not written, so after loading it
            // is missing from the dictionary instead of present with default values.
            if(ts.valueEnabled || ts.valueInt != 0 || ts.valueLong != 0 || ts.valueFloat != 0 || ts.valueDouble != 0 || ts.valueBool || !string.IsNullOrEmpty(ts.GetString()))
            {
                _keys.Add(kvp.Key);
                _values.Add(kvp.Value);
            }

        }
    }

    public void OnAfterDeserialize()
    {
        itemState = new TagSystem();
        // Pairs are read only up to the shorter list, so lists of different lengths lose their
        // extra entries instead of indexing past the end.
        for (int i = 0; i < Math.Min(_keys.Count, _values.Count); ++i)
        {
            itemState.dict.Add(_keys[i], _values[i]);
        }
    }
}
