/*
 * Consumable whose two Consume overloads only log a message; the stats argument is ignored.
 */
using UnityEngine;

public class Potion : MonoBehaviour, IConsumable
{
    public void Consume()
    {
        Debug.Log("You drank a potion");
    }

    public void Consume(CharacterStats stats)
    {
        Debug.Log("You drank a stat potion");
    }
}
