/*
 * Spins a coin and bounces it: each frame the height advances by speed and speed by g. On reaching
 * 0.5 the height is clamped and the coin relaunches at bounceSpeed. The player adds coinNum to the
 * saved total, and a non-shell object with "enemy" in its name only removes the coin.
 */
using UnityEngine;

public class SrcCoin : MonoBehaviour
{
    //自转速度
    public float angleSpeed = 90;

    //开始速度
    public float speedStart = 50;

    //弹跳速度
    public float bounceSpeed = 10;

    //力
    public float g = -250;

    //获得金币数
    public int coinNum = 10;

    //变速
    private  float speed;

    //实时高度
    float hight;

    private GameManager gameManager;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        speed = speedStart;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(new Vector3(0, angleSpeed * Time.deltaTime, 0));

        // hight starts at 0, not at the spawn height, so y is set from this value.
        hight += speed * Time.deltaTime;
        transform.position = new Vector3(transform.position.x, hight, transform.position.z);
        speed += g * Time.deltaTime;

        if (hight <= 0.5f)
        {
            hight = 0.5f;

            speed = bounceSpeed;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Equals("player") 
            ||
            ((other.gameObject.name.Contains("enemy")) && (!other.gameObject.name.Contains("ballet"))))
        {
            if (other.gameObject.name.Equals("player"))
            {
                gameManager.setCoinNum(gameManager.getCoinNum() + coinNum);
            }

            Destroy(gameObject);
        }
    }
}
