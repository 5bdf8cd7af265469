/*
 * Turns touches into two on-screen sticks: a touch beginning on the left half drives the player's
 * movement, and other fingers aim and fire the turret. Sticks stay hidden until touched and are
 * recentred where each touch begins. SrcRoll and TankControlor store themselves in playerRoll and
 * player from their own Start, and nothing runs until playerRoll is set. Movement goes to
 * TankControlor.setMoveParam, aiming moves shutPoint, which SrcRoll's LateUpdate aims the barrel
 * at, and release calls SrcRoll.shut.
 */
using UnityEngine;
using UnityEngine.UI;
public class SrcInput : MonoBehaviour
{
    // Start is called before the first frame update

    public RectTransform leftAxis;
    public RectTransform rightAxis;
    private RectTransform rightAxisPoint;
    private RectTransform leftAxisPoint;
    /// <summary>
    /// Half the left stick's width; both sticks clamp their knob to this distance and divide by it
    /// to get a deflection from 0 to 1.
    /// </summary>
    private float axisRange;
    public Transform shutRange;
    public Transform shutPoint;

    public GameObject player;
    public GameObject playerRoll;
    public float shutMax;
    public float shutMin;
    /// <summary>
    /// Finger id of the touch steering the movement stick, or -1 while none is down.
    /// </summary>
    private int leftFinger = -1;
    void Start()
    {
        leftAxisPoint = (RectTransform)leftAxis.GetChild(0);
        rightAxisPoint = (RectTransform)rightAxis.GetChild(0);
        axisRange = leftAxis.rect.width / 2;
        leftAxis.gameObject.SetActive(false);
        rightAxis.gameObject.SetActive(false);
        leftAxisPoint.gameObject.SetActive(false);
        rightAxisPoint.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (playerRoll != null)
        {
            touch();
        }
    }

    void touch()
    {
        if (Input.touchCount == 0)
        {
            return;
        }

        // Starting from the sticks' current positions lets a Moved touch measure its offset from
        // where the stick was placed at Began in an earlier frame.
        Vector2 leftNull = (Vector2)leftAxis.transform.position;
        Vector2 leftOri = new Vector2(0,0);

        Vector2 rightNull = (Vector2)rightAxis.transform.position;
        Vector2 rightOri = new Vector2(0, 0);

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    // Left or right is decided where the touch begins, and the finger keeps
                    // steering that stick when it crosses the screen midline.
                    if (touch.position.x < Screen.width / 2)
                    {
                        leftFinger = touch.fingerId;
                        leftAxis.gameObject.SetActive(true);
                        leftAxisPoint.gameObject.SetActive(true);

                        leftNull = touch.position;
                        leftAxis.transform.position = leftNull;
                        leftAxisPoint.transform.position = leftNull;
                    }
                    else
                    {
                        rightAxis.gameObject.SetActive(true);
                        rightAxisPoint.gameObject.SetActive(true);

                        rightNull = touch.position;
                        rightAxis.transform.position = rightNull;
                        rightAxisPoint.transform.position = rightNull;
                        if(playerRoll.GetComponent<SrcRoll>().shutTimeNow<=0)
                        {
                            shutRange.gameObject.SetActive(true);
                            shutPoint.gameObject.SetActive(true);
                        }
                    }
                    break;
                case TouchPhase.Moved:
                    if (touch.fingerId == leftFinger)
                    {
                        leftOri = touch.position - leftNull;
                        if (leftOri.magnitude > axisRange)
                        {
                            leftOri = leftOri.normalized * axisRange;
                        }
                        leftAxisPoint.transform.position = leftOri + leftNull;

                        if (player)
                        {
                            // Power scales with deflection: with axisRange 100, the knob 50 away
                            // and P 1000, power is 500, and full deflection gives P.
                            float power = player.GetComponent<TankControlor>().P * (leftAxisPoint.transform.position - leftAxis.transform.position).magnitude / axisRange;
                            Vector2 oriDir = (Vector2)(leftAxis.transform.position - leftAxisPoint.transform.position);
                            // oriDir points from the knob back to the centre and is turned into
                            // the ground plane as (y, 0, -x); move faces the tank along it and
                            // pushes along its negative, so the push follows the drag.
                            Vector3 dir = new Vector3(oriDir.y, 0, -oriDir.x);
                            player.GetComponent<TankControlor>().setMoveParam(power, dir);
                        }

                    }
                    else
                    {
                        // Any finger other than the movement finger steers the aim.
                        rightOri = touch.position - rightNull;
                        if (rightOri.magnitude > axisRange)
                        {
                            rightOri = rightOri.normalized * axisRange;
                        }
                        rightAxisPoint.transform.position = rightOri + rightNull;

                        Vector2 oriDir = (Vector2)(rightAxisPoint.transform.position - rightAxis.transform.position);
                        // Aim distance grows with deflection up to shutMax and never drops below
                        // shutMin: with shutMax 10 and axisRange 100, a 30 unit drag gives 3, and
                        // a tiny drag gives shutMin.
                        float l = shutMax * oriDir.magnitude / axisRange;
                        if(l<shutMin)
                        {
                            l = shutMin;
                        }
                        Vector2 nomDir = oriDir.normalized * l;
                        Vector3 dir = new Vector3(nomDir.y, 0, -nomDir.x);
                        shutPoint.localPosition = dir;
                        // The range markers appear only once the cooldown has ended, including
                        // partway through a drag.
                        if (playerRoll.GetComponent<SrcRoll>().shutTimeNow <= 0)
                        {
                            shutRange.gameObject.SetActive(true);
                            shutPoint.gameObject.SetActive(true);
                        }

                    }
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (touch.fingerId == leftFinger)
                    {
                        leftFinger = -1;
                        leftAxis.gameObject.SetActive(false);
                        leftAxisPoint.gameObject.SetActive(false);
                        if (player)
                        {
                            // Zero power stops the push while keeping the current facing; move
                            // turns the resulting zero or NaN force into no force.
                            player.GetComponent<TankControlor>().setMoveParam(0, player.transform.forward);
                        }
                    }
                    else
                    {
                        rightAxis.gameObject.SetActive(false);
                        rightAxisPoint.gameObject.SetActive(false);
                        shutRange.gameObject.SetActive(false);
                        shutPoint.gameObject.SetActive(false);
                        // Firing happens on release, and only when the cooldown has run out.
                        // Releasing during the cooldown or a canceled touch fires nothing.
                        if (touch.phase == TouchPhase.Ended && playerRoll && playerRoll.GetComponent<SrcRoll>().shutTimeNow <= 0)
                        {
                            playerRoll.GetComponent<SrcRoll>().shut();
                        }
                    }
                    break;
            }
        }
    }
}
