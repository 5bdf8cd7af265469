using UnityEngine;

/// <summary>
/// Damage pickup: doubles the holder's damage and halves it again when the timer ends.
/// </summary>
public class SrcDemage : MonoBehaviour
{
    public float rotateSpeed = 90;
    public float demageTime = 1000;
    private GameObject other;

    private GameManager gameManager;

    private bool hasEta;
    private bool isPlayer;
    private int demageBefore;


    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(new Vector3(0, rotateSpeed * Time.deltaTime, 0));
        if (hasEta)
        {
            demageTime -= Time.deltaTime;
            // If the holder is destroyed, the timer is forced to run out so this pickup cleans
            // itself up.
            if(!other)
            {
                demageTime = -0.01f;
            }
            if (isPlayer)
            {
                gameManager.setDemageTextNum(demageTime);
                gameManager.setDemageImageAlpha(1);
            }

            if (demageTime < 0)
            {
                if (other)
                {
                    if (other.GetComponent<TankControlor>())
                    {
                        other.GetComponent<TankControlor>().demage /= 2;
                    }
                    else
                    {
                        other.GetComponent<ScrEnemy>().demage /= 2;
                    }
                }
                if (isPlayer)
                {
                    gameManager.setDemageImageAlpha((float)100 / 256);
                }

                Destroy(this.gameObject);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("player") && !other.gameObject.name.Contains("ballet"))
        {
            // Each pickup halves the damage again when it ends, so pickups taken while one is
            // active leave the damage as it was once all have ended.
            demageBefore = other.GetComponent<TankControlor>().demage;
            other.GetComponent<TankControlor>().demage = demageBefore * 2;
            hasEta = true;
            this.other = other.gameObject;
            GetComponent<Collider>().enabled = false;
            GetComponent<Renderer>().enabled = false;
            isPlayer = true;
            return;
        }
        if (other.gameObject.name.Contains("enemy") && !other.gameObject.name.Contains("ballet"))
        {
            demageBefore = other.GetComponent<ScrEnemy>().demage;
            other.GetComponent<ScrEnemy>().demage = demageBefore * 2;
            hasEta = true;
            this.other = other.gameObject;
            GetComponent<Collider>().enabled = false;
            // Enemies get no HUD countdown because isPlayer stays false.
            GetComponent<Renderer>().enabled = false;
        }
    }
}
