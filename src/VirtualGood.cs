/// <summary>
/// Holds a purchasable item's display name, description and product ID, all publicly settable after
/// construction.
/// </summary>
public class VirtualGood
{
    public VirtualGood(string name, string description, string itemId)
    {
        this.Name = name;
        this.Description = description;
        this.ItemId = itemId;
    }

    public string Name { get; set; }

    public string Description { get; set; }

    public string ItemId { get; set; }
}
