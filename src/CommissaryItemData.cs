/// <summary>
/// Serializable record of one commissary item's identifier, price, current stock, daily restock,
/// maximum and type.
/// </summary>
public class CommissaryItemData
{
	[ES3Serializable]
	public string identifier;

	[ES3Serializable]
	public int StockCount;

	[ES3Serializable]
	public int price;

	[ES3Serializable]
	public int restockPerDay;

	[ES3Serializable]
	public int maxStock;

	[ES3Serializable]
	public string mainType;
}
