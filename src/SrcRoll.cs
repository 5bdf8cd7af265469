/*
 * Aims and fires the tank turret through two bones: roll turns it sideways and pitch tilts the
 * barrel. On Windows, Update follows the mouse and arrow keys; on Android, LateUpdate aims at the
 * shutPoint marker placed by SrcInput. lockAtPos picks the pitch by bisection, computing a shell's
 * reach at the fixed launch speed and comparing it with the target's distance. shut starts a
 * cooldown that Update counts down and reports to GameManager.
 */
using UnityEngine;
using Unity.Mathematics;
using static UnityEngine.GraphicsBuffer;
public class SrcRoll : MonoBehaviour
{
    //他の人のスクリプトとの衝突対策で接頭字をsrcにしています
    public GameObject emmiter;
    public Rigidbody bullat;
    public GameObject bone;

    public float speed = 30;
    public float rollSpeed;
    public float pitchSpeed;
    public Vector2 pitchRange;

    public SrcInput input;

    public GameObject tank;

    private Transform shutRange;
    private Transform shutPoint;

    private Transform rollBone;
    private Transform pitchBone;

    public float shutMax;
    public float shutMin = 1;
    public float shutTime = 3;
    public float shutTimeNow;
    private float emmiterLength;

    private GameManager gameManager;

    private AudioSource shutSound;
    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        // Registering here is what lets SrcInput start reading touches.
        input = GameObject.Find("InputManager").GetComponent<SrcInput>();
        shutRange = GameObject.Find("ShutObj").transform.Find("ShutRange");
        shutPoint = GameObject.Find("ShutObj").transform.Find("ShutPoint");
        shutPoint.position = new Vector3(0, 1, 1);
        rollBone = bone.transform.Find("root").Find("roll");
        pitchBone = rollBone.Find("pitch");
        emmiterLength = (emmiter.transform.position - pitchBone.transform.position).magnitude;
        shutRange.gameObject.SetActive(false);
        shutPoint.gameObject.SetActive(false);
        shutSound = GetComponent<AudioSource>();

        input.playerRoll = this.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (shutTimeNow > 0)
        {
            shutTimeNow -= Time.deltaTime;
            gameManager.setShutImageAlpha((float)100 / 256);
        }
        else
        {
            gameManager.setShutImageAlpha(1);
        }
        gameManager.setShutNum(shutTimeNow);

        if (gameManager.osNow == GameManager.OSType.WINDOWS)
        {
            roll();
            emmit();
        }
    }

    private void LateUpdate()
    {
        if(gameManager.osNow == GameManager.OSType.ANDROID)
        {
            // Keeps the aim markers centred on the tank, so the offset SrcInput gives shutPoint is
            // measured from the tank.
            shutRange.parent.position = tank.transform.position;
            lockAtPos(shutPoint.position);
        }
    }

    private void OnDestroy()
    {
        // Hides the shared markers so they do not stay on screen after this turret is gone; the
        // checks skip any never found or already destroyed.
        if (shutRange != null)
        {
            shutRange.gameObject.SetActive(false);
        }
        if (shutPoint != null)
        {
            shutPoint.gameObject.SetActive(false);
        }
    }

    public void setShutMax(float max)
    {
        // Looks the objects up itself rather than using those from Start, so it works whether or
        // not Start has run.
        input = GameObject.Find("InputManager").GetComponent<SrcInput>();
        shutRange = GameObject.Find("ShutObj").transform.Find("ShutRange");
        shutPoint = GameObject.Find("ShutObj").transform.Find("ShutPoint");
        shutRange.localScale = new Vector3(max, 1, max);
        // shutMax is half the scaled marker's world width, its radius, which SrcInput uses as the
        // farthest aim distance.
        shutMax = shutRange.GetComponent<Renderer>().bounds.size.x / 2;
        input.shutRange = shutRange;
        input.shutMax = shutMax;
        input.shutMin = shutMin;
    }

    void emmit()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            lockAtPos(hit.point);
        }

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            if(shutTimeNow<=0)
            {
                shut();
            }
            
        }
    }
    private void lockAtPos(Vector3 pos)
    {
        Vector3 dir = pos - pitchBone.transform.position;
        // Horizontal angle between the target and the roll bone's forward; the cross product's
        // sign picks the side before the roll bone turns about its local x axis.
        float angle = Vector3.Angle(new Vector3(dir.x, 0, dir.z), rollBone.forward);
        //左か右か,値が正だったら右
        if (Vector3.Cross(dir.normalized, pitchBone.forward).y < 0)
        {
            angle = -angle;
        }
        //ロールを回転させる
        rollBone.transform.Rotate(new Vector3(angle, 0, 0));

        //到達するために必要な速度を出して，比較してピッチを二分探査させて回転させる
        float top = pitchRange.y;
        float bottom = pitchRange.x;
        float mid = (top - bottom) / 2;
        float y = 0;
        float reach = 0;
        float z = 0;
        // The loop runs log2 of twice the pitch range: a range of -10 to 50 gives log2(120), about
        // 6.9, so seven passes.
        for (int i = 0; i < math.log2((pitchRange.y - pitchRange.x) * 2); i++)
        {
            float x = 0;
            dir = pos - emmiter.transform.position;
            // y is how far the target sits below the emitter, positive when lower; z is the
            // horizontal distance to cover.
            y = -dir.y;
            dir.y = 0;
            z = dir.magnitude;
            if (mid < 0)
            {
                // A negative mid is treated as an upward shot: the flat-ground range v²·sin(2θ)/g
                // returns the shell to launch height, then the quadratic adds the horizontal
                // distance covered while falling the extra y.
                float rad = (-mid) / 180 * math.PI;
                reach = speed * speed * math.sin(2 * rad) / (-Physics.gravity.y);
                float a = (-Physics.gravity.y) / (2 * math.pow(speed * math.cos(rad), 2));
                float b = math.sin(rad) / math.cos(rad);
                float c = -y;
                x = (-b + math.sqrt(b * b - 4 * a * c)) / (2 * a);
                reach += x;
            }
            else
            {
                float rad = (mid) / 180 * math.PI;
                float a = (-Physics.gravity.y) / (2 * math.pow(speed * math.cos(rad), 2));
                float b = math.sin(rad) / math.cos(rad);
                float c = -y;
                // Positive root of g·x²/(2v²cos²θ) + tanθ·x − y = 0, the horizontal distance at
                // which the shell has dropped y.
                reach = (-b + math.sqrt(b * b - 4 * a * c)) / (2 * a);
            }
            // Overshooting raises bottom to mid and undershooting lowers top to mid; a target too
            // high gives a NaN root, the comparison fails and top comes down.
            if (reach > z)
            {
                bottom = mid;
                mid = bottom + (top - bottom) / 2;
            }
            else
            {
                top = mid;
                mid = bottom + (top - bottom) / 2;
            }
            // Rotating by the difference from the current local y angle leaves the pitch bone at
            // mid after each pass.
            pitchBone.transform.Rotate(new Vector3(0, ((mid) - (pitchBone.transform.localEulerAngles.y)), 0));
        }
    }

    public void shut()
    {
        Rigidbody obj = Instantiate(bullat, emmiter.transform.position, emmiter.transform.rotation);
        obj.velocity = speed * obj.transform.forward;
        // TankControlor matches this parent name plus "_ballet" to credit a kill, and pickups and
        // tanks check names for "ballet".
        obj.name = this.transform.parent.gameObject.name + "_ballet";
        // Damage is copied at firing, so a damage pickup taken later leaves shells already in
        // flight unchanged.
        obj.GetComponent<SrcBullat>().demage = tank.GetComponent<TankControlor>().demage;
        shutSound.Play();
        shutTimeNow = shutTime;
    }

    void roll()
    {
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            rollBone.transform.Rotate(new Vector3(rollSpeed * Time.deltaTime, 0, 0));
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            rollBone.transform.Rotate(new Vector3(-rollSpeed * Time.deltaTime, 0, 0));
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            pitchBone.transform.Rotate(new Vector3(0, -pitchSpeed * Time.deltaTime, 0));
        }
        else if (Input.GetKey(KeyCode.UpArrow))
        {
            pitchBone.transform.Rotate(new Vector3(0, pitchSpeed * Time.deltaTime, 0));
        }
    }
}
