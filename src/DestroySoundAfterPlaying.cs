using UnityEngine;

/// <summary>
/// Removes a one-shot sound object once its clip length has elapsed; requires an AudioSource with a
/// clip.
/// </summary>
public class DestroySoundAfterPlaying : MonoBehaviour
{

    private float totalTime;
    // Use this for initialization
    void Start()
    {
        totalTime = GetComponent<AudioSource>().clip.length;
    }

    // Update is called once per frame
    void Update()
    {
        totalTime -= Time.deltaTime;
        if (totalTime < 0)
        {
            Destroy(this.gameObject);
        }
    }
}
