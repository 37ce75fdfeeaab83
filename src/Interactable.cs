/*
 * Base for world objects that WorldInteraction highlights and clicks; both virtual methods only
 * log here.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
    public virtual void PlayAnimation(bool play)
    {
        Debug.Log("Attempt to play animation on base class.");
    }

    public virtual void Interact()
    {
        Debug.Log("Interacting with base class.");
    }
}
