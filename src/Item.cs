using System.Collections.Generic;

public enum ItemType
{
    Weapon,
    Head,
    Consumable
}

public class Item
{
    public List<BaseStat> Stats { get; set; }
    public string ObjectSlug { get; set; }
    public string ItemName { get; set; }
    public ItemType ItemType { get; set; }
    // For consumables: the HPpotion heals this percentage of base HP.
    public int ItemModifier { get; set; }
}
