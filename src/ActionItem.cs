/*
 * Interactable subclass whose Interact only writes a log message.
 */
using UnityEngine;

public class ActionItem : Interactable
{
    public override void Interact()
    {
        Debug.Log("Interacted with base action item");
    }
}
