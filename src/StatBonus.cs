/*
 * Holder for a single integer bonus value, set by the constructor.
 */
using UnityEngine;

public class StatBonus
{
    public StatBonus(int BonusValue)
    {
        this.BonusValue = BonusValue;
    }

    public int BonusValue { get; set; }
}
