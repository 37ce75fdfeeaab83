/*
 * Keeps one BaseStat per StatsDefinition value, at the list index equal to that value. An item's
 * stats are added or removed as bonuses on the matching character stats.
 */
using System.Collections.Generic;

public class CharacterStats
{
    public List<BaseStat> stats = new List<BaseStat>();

    public CharacterStats(int power, int toughness, int attackSpeed, int hitPoints)
    {
        // Array order gives the types: power becomes POW at index 0, and hitPoints becomes HP at
        // index 3.
        int[] baseValues = { power, toughness, attackSpeed, hitPoints };
        for (int i = 0; i < baseValues.Length; i++)
        {
            stats.Add(new BaseStat { StatType = (StatsDefinition)i, BaseValue = baseValues[i] });
        }
    }

    /// <summary>
    /// Each item stat becomes a bonus on the character stat of the same type.
    /// </summary>
    public void AddStatBonus(List<BaseStat> statBonuses)
    {
        foreach (BaseStat statBonus in statBonuses)
        {
            stats[(int)statBonus.StatType].AddStatBonus(new StatBonus(statBonus.BaseValue));
        }
    }

    public void RemoveStatBonus(List<BaseStat> statBonuses)
    {
        foreach (BaseStat statBonus in statBonuses)
        {
            // Removing builds a bonus of equal value, and BaseStat takes out the first bonus with
            // that value. With bonuses 3 and 5, removing 3 leaves a total of base plus 5.
            stats[(int)statBonus.StatType].RemoveStatBonus(new StatBonus(statBonus.BaseValue));
        }
    }
}
