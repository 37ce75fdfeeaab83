/*
 * Axe weapon component; attacking only logs a message, and Stats isn't set here.
 */
using System.Collections.Generic;
using UnityEngine;

public class Axe : MonoBehaviour, IWeapon
{

    public List<BaseStat> Stats { get; set; }

    public void PerformAttack()
    {
        Debug.Log("Axe Attack!");
    }

}
