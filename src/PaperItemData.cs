using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The item behind a paper book. Unknown fields are kept in the extra-data
/// bag so files round-trip.
/// </summary>
[System.Serializable]
public class PaperItemData
{
    public string id = "";
    public string nameLoc;
    public string name = "";
    public string descriptionLoc;
    public string description = "";

    /// <summary>Item sprite key.</summary>
    [DefaultValue("items_misc/manual1")]
    public string sprite = "items_misc/manual1";

    /// <summary>Item value.</summary>
    [DefaultValue(50L)]
    public long value = 50;

    /// <summary>
    /// As in PaperBookData, each attribute mirrors its initializer, so an unchanged item field is
    /// left out of the file and restored on load.
    /// </summary>
    [DefaultValue(true)]
    public bool important = true;

    [JsonExtensionData]
    public IDictionary<string, JToken> Extra;

    public PaperItemData Clone()
    {
        return PaperJson.Clone(this);
    }
}
