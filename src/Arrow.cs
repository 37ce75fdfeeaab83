using UnityEngine;

public class Arrow : MonoBehaviour
{
    bool hit;
    public int damage = 5;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider target)
    {
        Debug.Log("On trigger function called!");
        Destroy(gameObject);
        // Destroy waits until the end of the frame, so this damage still applies. The hit flag
        // stops a second trigger from damaging again.
        if(target.gameObject.GetComponent<Player>() != null && !hit)
        {
            Debug.Log("Damage dealt to player!");
            hit = true;
            target.gameObject.GetComponent<Player>().TakeDamage(damage);
        }
    }
}
