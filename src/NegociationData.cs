/*
 * A single negotiation line, with fields marked for ES3 serialization, that shifts prices for one
 * item type. Each instance gets a fresh GUID identifier, and the display name passed in is stored
 * as reason.
 */
using System;

public class NegociationData
{
    [ES3Serializable] public string itemType;
    [ES3Serializable] public int value;
    [ES3Serializable] public string publicDisplay;
    [ES3Serializable] public string identifier;
    [ES3Serializable] public string reason;

    public NegociationData(string itemType, int value, string publicDisplay, string displayName)
    {
        this.itemType = itemType;
        this.value = value;
        this.publicDisplay = publicDisplay;
        this.reason = displayName;
        identifier = Guid.NewGuid().ToString();
    }
    
    public bool IsNegociationDataAffectItem(GameItem gameItem)
    {
        var gameItemType = gameItem.GetGameItemType();
        foreach (string s in gameItemType)
        {
            // Matches by exact string equality against any of the item's types.
            if (itemType.Equals(s))
                return true;
        }
        return false;
    }

   
}
