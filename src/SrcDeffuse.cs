/*
 * Rotating pickup that, when a player or enemy tank touches it, hides itself and runs a timer
 * while the holder's isOnDefuse flag is set, which makes TankControlor ignore shell damage. It
 * attaches a defuseBound marker to the holder and, for the player, drives the GameManager defuse
 * counter and icon. When the timer ends or the holder is gone, it clears the flag, removes its
 * marker and destroys itself.
 */
using UnityEngine;

public class SrcDeffuse : MonoBehaviour
{
    public float rotateSpeed = 90;
    public float defuseTime = 10;
    public Transform defuseBound;
    private Transform defuse;
    private GameObject other;

    private GameManager gameManager;

    private bool hasEta;
    private bool isPlayer;
    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(new Vector3(0, rotateSpeed * Time.deltaTime,0));
        if(hasEta)
        {
            defuseTime -= Time.deltaTime;
            if(!other)
            {
                // A destroyed holder compares as null, so pushing the timer below zero sends this
                // frame to the cleanup branch, which skips the missing holder.
                defuseTime = -0.01f;
            }
            if(isPlayer)
            {
                gameManager.setDefuseTextNum(defuseTime);
                gameManager.setDefuseImageAlpha(1);
            }

            if (defuseTime < 0)
            {
                if (other)
                {
                    if (other.GetComponent<TankControlor>())
                    {
                        other.GetComponent<TankControlor>().isOnDefuse = false;
                    }
                    else
                    {
                        other.GetComponent<ScrEnemy>().isOnDefuse = false;
                    }
                }
                if (isPlayer)
                {
                    // Dims the icon to 100/256, about 0.39 alpha, after it was held at full alpha
                    // while running.
                    gameManager.setDefuseImageAlpha((float)100 / 256);
                }

                if (defuse)
                {
                    Destroy(defuse.gameObject);
                }
                Destroy(this.gameObject);
            }
            else
            {
                // Setting the flag again every frame means that when another pickup on the same
                // holder ends and clears it, this one turns it back on by the next frame.
                if (other.GetComponent<TankControlor>())
                {
                    other.GetComponent<TankControlor>().isOnDefuse = true;
                }
                else
                {
                    other.GetComponent<ScrEnemy>().isOnDefuse = true;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("player") && !other.gameObject.name.Contains("ballet"))
        {
            other.GetComponent<TankControlor>().isOnDefuse = true;
            defuse = Instantiate(defuseBound);
            defuse.parent = other.transform;
            defuse.position = other.transform.position;
            hasEta = true;
            this.other = other.gameObject;
            GetComponent<Collider>().enabled = false;
            GetComponent<Renderer>().enabled = false;
            isPlayer = true;
            return;
        }
        if (other.gameObject.name.Contains("enemy") && !other.gameObject.name.Contains("ballet"))
        {
            other.GetComponent<ScrEnemy>().isOnDefuse = true;
            // Only one marker is added per enemy; when one is already there, defuse stays null and
            // this pickup destroys nothing but itself when it ends.
            if(!other.transform.Find("toolDefuseBound(Clone)"))
            {
                defuse = Instantiate(defuseBound);
                defuse.parent = other.transform;
                defuse.position = other.transform.position;
            }


            hasEta = true;
            this.other = other.gameObject;
            GetComponent<Collider>().enabled = false;
            GetComponent<Renderer>().enabled = false;
            return;
        }
    }
}
