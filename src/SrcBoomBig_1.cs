using UnityEngine;

public class SrcBoomBig_1 : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Removes the explosion after 3.25 seconds.
        Destroy(gameObject, 3.25f);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
