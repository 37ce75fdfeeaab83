/*
 * Debug keys for the assigned Player: K deals 10 damage and L grants 200 experience.
 */
using UnityEngine;

public class TestTakeDamage : MonoBehaviour
{

    public Player player;


    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            player.TakeDamage(10);
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            player.GainExperience(200);
        }
    }
}
