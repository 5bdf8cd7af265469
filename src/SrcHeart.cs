/*
 * Rotating pickup that calls GameManager.addRemakeTimes when the player tank touches it, while an
 * enemy touching it only destroys it, so enemies can take it from the player. Names containing
 * "ballet" are skipped so shells pass through.
 */
using UnityEngine;

public class SrcHeart : MonoBehaviour
{
    public float rotateSpeed = 90;
    private GameManager gameManager;
    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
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
            
            gameManager.addRemakeTimes();
            Destroy(this.gameObject);
            return;
        }
        if (other.gameObject.name.Contains("enemy") && !other.gameObject.name.Contains("ballet"))
        {
            Destroy(this.gameObject);
        }
    }
}
