using UnityEngine;

public class SrcBoomSmall : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Removes the explosion after 1.3 seconds.
        Destroy(gameObject, 1.3f);

        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
