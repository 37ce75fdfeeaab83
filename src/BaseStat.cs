using System.Collections.Generic;

/// <summary>
/// A character's or an item's stat: a base value plus the bonuses added to it.
/// </summary>
public class BaseStat
{
    public List<StatBonus> BaseAdditives = new List<StatBonus>();
    public StatsDefinition StatType { get; set; }
    public int BaseValue { get; set; }

    public void AddStatBonus(StatBonus statBonus)
    {
        BaseAdditives.Add(statBonus);
    }

    public void RemoveStatBonus(StatBonus statBonus)
    {
        BaseAdditives.Remove(BaseAdditives.Find(x => x.BonusValue == statBonus.BonusValue));
    }

    public int GetCalculatedStatValue()
    {
        int finalValue = BaseValue;
        BaseAdditives.ForEach(x => finalValue += x.BonusValue);
        return finalValue;
    }
}
