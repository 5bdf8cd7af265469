/*
 * Rotating pickup that gives 20 health to the first player or enemy tank touching it, then
 * destroys itself; names containing "ballet" are skipped so a passing shell does not use it up.
 * TankControlor caps the player's health at 100.
 */
using UnityEngine;

public class SrcHealth : MonoBehaviour
{
    public float rotateSpeed = 90;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(new Vector3(0, rotateSpeed * Time.deltaTime, 0));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("player") && !other.gameObject.name.Contains("ballet"))
        {
            other.gameObject.GetComponent<TankControlor>().addBlood(20);
            Destroy(this.gameObject);
            return;
        }
        if (other.gameObject.name.Contains("enemy") && !other.gameObject.name.Contains("ballet"))
        {
            other.gameObject.GetComponent<ScrEnemy>().addBlood(20);
            Destroy(this.gameObject);
        }
    }
}
