/// <summary>
/// BarterResult handle all the available data on a talk with a client about the PlayerStore.barterMode
/// </summary>
public class BarterResult
{
    /// <summary>
    /// Read by IsBarterAcceptable, and the response by GetItemPlacedResponse, only for offers
    /// without conditions.
    /// </summary>
    public bool isAccepted;
    public string response;
}
