/// <summary>
/// Holds a purchasable bundle: its display name, description and product ID, the amount it grants,
/// and the ID of the currency that amount is counted in, all publicly settable.
/// </summary>
public class VirtualCurrencyPack
{
    public VirtualCurrencyPack(string name, string description, string itemId, 
	                           int currencyAmount, string currencyId)
    {
        this.Name = name;
        this.Description = description;
        this.ItemId = itemId;
        this.CurrencyAmount = currencyAmount;
        this.CurrencyId = currencyId;
    }

    public string Name { get; set; }

    public string Description { get; set; }

    public string ItemId { get; set; }

    public int CurrencyAmount { get; set; }

    public string CurrencyId { get; set; }
}
