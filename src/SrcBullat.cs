using Random = Unity.Mathematics.Random;
using UnityEngine;

public class SrcBullat : MonoBehaviour
{
    public int demage = 20;
    
    //爆炸prefab
    public GameObject explosion;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

       
    }

    /// <summary>
    /// Any collision destroys the bullet; the explosion is spawned afterward because Destroy only
    /// takes effect at frame end.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        Destroy(gameObject);

        Instantiate(explosion, transform.position, transform.rotation);
    }

    /**波使坦克杀伤*/
    public void heatDefuse()
    {
        Destroy(gameObject);

        Instantiate(explosion, transform.position, transform.rotation);
    }
}
