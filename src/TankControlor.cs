/*
 * Player tank that moves by keyboard on Windows or by SrcInput's stick parameters elsewhere, drags
 * the main camera after it and keeps a screen-space health bar over it. Shells that hit it
 * subtract their damage unless isOnDefuse is set, and at zero health it explodes and credits the
 * shooter's score through GameManager. It registers with SrcInput, and on destruction it removes
 * its bar and calls GameManager.delTank.
 */
using UnityEngine;

public class TankControlor : MonoBehaviour
{
    public float P = 1000;
    public float maxForce = 10;
    public float angleSpeed = 80;

    public Transform bloodView;
    public Transform selfBoom;
    private int blood = 100;
    private Transform bloodPos;
    private float force;
    private float movePower;

    private SrcInput input;

    private Vector3 moveDir;

    public int demage = 20;

    private Transform cam;

    private GameManager gameManager;

    public bool isOnDefuse;

    PDControlor camXPD;
    PDControlor camZPD;
    // Start is called before the first frame update
    void Start()
    {
        camXPD = new PDControlor(6, 12);
        camZPD = new PDControlor(6, 12);
        input = GameObject.Find("InputManager").GetComponent<SrcInput>();
        cam = GameObject.Find("MainCamera").transform;
        moveDir = this.transform.forward;
        
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        bloodPos = transform.Find("BloodPos");
        
        // Replaces the prefab reference with a new bar under the UI's Bloods group; from here on
        // bloodView is this tank's own bar.
        bloodView = Instantiate(bloodView);
        bloodView.SetParent(GameObject.Find("UI").transform.Find("Bloods"));
        bloodView.GetComponent<SrcBlood>().setBlood(blood, Color.green);

        input.player = this.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
    }
    private void LateUpdate()
    {
        //cameraFllow
        Vector3 desPos = this.transform.position + cam.GetComponent<MainCamera>().cameraPositionDiff;
        float outputX = camXPD.output(cam.position.x, desPos.x);
        float outputZ = camZPD.output(cam.position.z, desPos.z);
        // Each axis moves at the rate its PDControlor returns for the current and target
        // positions, scaled by frame time; height stays as set.
        cam.position = new Vector3(cam.position.x + outputX * Time.deltaTime, cam.position.y, cam.position.z + outputZ * Time.deltaTime);

        //設置
        Vector3 bloodPoint = Camera.main.WorldToScreenPoint(bloodPos.transform.position);
        bloodView.position = bloodPoint;
    }

    private void FixedUpdate()
    {
        if (gameManager.osNow == GameManager.OSType.WINDOWS)
        {
            moveOnWindows();
        }
        else
        {
            move(movePower, moveDir);
        }
    }

    public void addBlood(int blood)
    {
        this.blood += blood;
        if (this.blood>100)
        {
            this.blood = 100;
        }
        bloodView.GetComponent<SrcBlood>().setBlood(this.blood, Color.green);
    }

    private void OnCollisionEnter(Collision other)
    {
        string name = other.gameObject.name.ToLower();
        // The blood > 0 check stops a tank already at zero from being killed or scored again by
        // later shells.
        if (other.gameObject.name.ToLower().Contains("ballet") && blood > 0)
        {
            if (!isOnDefuse)
            {
                blood -= other.gameObject.GetComponent<SrcBullat>().demage;
            }
            
            if (blood <= 0)
            {
                died();
                foreach(Score score in gameManager.scores)
                {
                    // Credits the score entry whose name, plus "_ballet", is the shell's name.
                    if(name.Equals(score.name + "_ballet"))
                    {
                        gameManager.addScore(score.name);
                        break;
                    }
                }
            }
            else
            {
                bloodView.GetComponent<SrcBlood>().setBlood(blood, Color.green);
            }
        }
    }

    private void died()
    {
        // Destroy takes effect only at the end of the frame, so the transform is still readable
        // for placing the explosion.
        Destroy(this.gameObject);
        Transform boom = Instantiate(selfBoom);
        boom.position = this.transform.position;
        boom.Rotate(new Vector3(0, Random.Range(-180, 180), 0));
    }

    private void OnDestroy()
    {
        if (bloodView != null)
        {
            Destroy(bloodView.gameObject);
        }
        gameManager.delTank(this.name);
    }


    void moveOnWindows()
    {
        // Force is power divided by speed, capped at maxForce: with P 1000, 200 units/s gives 5
        // and 50 gives 20, cut to 10; at rest the division gives infinity, which the cap also
        // turns into maxForce.
        force = P / GetComponent<Rigidbody>().velocity.magnitude;

        force = force > maxForce || force < 0 ? maxForce : force;
        if (Input.GetKey(KeyCode.W))
        {
            // W pushes along the tank's negative forward and S along its forward.
            GetComponent<Rigidbody>().AddForce(-this.transform.forward * force);
        }
        else if (Input.GetKey(KeyCode.S))
        {
            GetComponent<Rigidbody>().AddForce(this.transform.forward * force);
        }

        if (Input.GetKey(KeyCode.A))
        {
            this.transform.Rotate(new Vector3(0, -angleSpeed * Time.deltaTime, 0));
        }
        else if (Input.GetKey(KeyCode.D))
        {
            this.transform.Rotate(new Vector3(0, angleSpeed * Time.deltaTime, 0));
        }
    }

    public void setMoveParam(float power, Vector3 dir)
    {
        movePower = power;
        moveDir = dir;
    }

    private void move(float power, Vector3 dir)
    {
        // At rest with zero power this is 0/0, NaN, which the check below turns into no force.
        force = power / GetComponent<Rigidbody>().velocity.magnitude;
        force = force > maxForce || force < 0 ? maxForce : force;
        if(float.IsNaN(force))
        {
            force = 0;
        }

        // The tank faces the stick direction and is pushed along its negative, the same sign as W
        // in moveOnWindows.
        this.transform.forward = dir.normalized;
        GetComponent<Rigidbody>().AddForce(-this.transform.forward * force);
    }
}
