using UnityEngine;

public class SrcDeep : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnCollisionEnter(Collision other)
    {
        // Destroys whatever touches it, including tanks, which makes their slots respawn.
        Destroy(other.gameObject);
    }
}
