/// <summary>
/// Lists the kinds of bargain: discounts and markups, their buying variants, blackmail and threats.
/// </summary>
public enum BargainType
{
    Discount,
    Markup,
    BuyingMarkup,
    BuyingDiscount,
    Blackmail,
    Threaten
}
