/*
 * An AI tank that picks a random other tank from the Tanks container and aims its turret at a
 * lead-predicted point. It fires when that point is within shutRange, while physics steps steer it
 * around the target at roundDis with thrust that depends on speed. GameManager writes P, demage,
 * shutTime and shutRange right after instantiating it, before Start copies shutTime into the fire
 * timer. Hits from "_ballet" objects lower blood unless isOnDefuse is set. At zero it explodes,
 * credits the shooter and drops a coin, and OnDestroy removes its health bar and frees its slot.
 */
using System;
using UnityEngine.Serialization;
using Unity.Mathematics;
using UnityEngine;
using Random = UnityEngine.Random;

public class ScrEnemy : MonoBehaviour
{
    //推进力
    public float P = 1200;

    //最大推进力
    public float maxForce = 500;
    
    //子弹速度
    public float speed = 30;

    //子弹射击间隔
    public float shutTime = 4.0f;

    //环绕目标半径
    public float roundDis = 8.0f;

    //转身速度
    public float angleSpeed = 80;

    //当前生命值
    private int blood = 100;

    //子弹prefab简历
    public Rigidbody bullet;

    //炮管
    public Transform pitchBone;

    //俯仰骨骼
    public Transform rollBone;

    //子弹发射口
    public GameObject emmiter;

    //view高度转向
    public Vector2 pitchRange;

    //血量view
    public Transform bloodView;

    //击杀移动特效
    public Transform selfBoom;

    //当前的游戏状态管理对象
    private GameManager gameManager;

    //血量显示标签位置
    private Transform bloodPos;

    //用以存储敌人的集合
    private Transform tanks;

    //敌人坦克
    private Transform enemy;

    //敌人坦克的预测位置
    private Vector3 enemyPos;

    //记录推进力
    float force;

    //速度防抖阈值
    private float speedYuZhi;

    //攻击伤害
    public int demage = 20;

    //命中范围
    public float shutRange = 2.0f;

    // Start is called before the first frame update
    void Start()
    {
        if (SystemInfo.operatingSystem.ToLower().Contains("windows"))
        {
           // Below this speed the tank spins in place instead of steering. Windows gets 3, every
           // other system 2.
           speedYuZhi = 3.0f;
        }else 
        {
            speedYuZhi = 2.0f;
        }

        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        // Replaces any inspector value, so lockAtPos always searches between -30 and 15 degrees.
        pitchRange = new Vector2(-30, 15);

        tanks = GameObject.Find("Tanks").transform;

        shutTimeTemp = shutTime;

        bloodPos = transform.Find("BloodPos");

        bloodView = Instantiate(bloodView);

        // The bar lives under UI/Bloods, not under the tank, so OnDestroy must remove it.
        bloodView.SetParent(GameObject.Find("UI").transform.Find("Bloods"));

        bloodView.GetComponent<SrcBlood>().setBlood(blood, Color.red);


        shutSound = GetComponent<AudioSource>();
    }
    
    // 射击计时，防止过于频繁连续射击
    private float shutTimeTemp;

    private AudioSource shutSound;

    public bool isOnDefuse;//是否被波光束杀伤

    // Update is called once per frame
    void Update()
    {
        // A destroyed target tests false, so a new one is picked after it dies.
        if (!enemy)
        {
            updateEnemy();
        }
        else
        {
            enemyPos = enemy.position;
            // Each pass aims at the current prediction, then moves it along the target's velocity
            // by the returned flight time. An aim that returns 0 leaves the prediction as it is.
            for (int i = 0; i < 3; ++i)
            {
                float time = lockAtPos(enemyPos);

                enemyPos += enemy.GetComponent<Rigidbody>().velocity * time;
            }
            
                // 射击噻
                if (shutTimeTemp > 0)
                {
                    shutTimeTemp -= Time.deltaTime;
                }
                else
                {
                    // Range is checked against the predicted point, not the target's present
                    // position.
                    if ((enemyPos - transform.position).magnitude < shutRange)
                    { 
                      shut();

                      // The integer Range(500, 1000) gives 500 to 999, so with shutTime 4 the next
                      // shot waits 4.5 to 4.999 seconds.
                      shutTimeTemp = shutTime + Random.Range(500, 1000) / 1000.0f;
                    }
                    
                }
        }
        
    }

    private void LateUpdate()
    {
        // Runs after movement, so the bar follows this frame's final position.
        Vector3 viewPos = Camera.main.WorldToScreenPoint(bloodPos.transform.position);
        
        bloodView.position = viewPos;
    }

    private void FixedUpdate()
    {
        if (enemy)
        {
           enemyPos = enemy.position;
           // Steering uses the target's present position. The lead prediction is only for aiming.
           roundPos(enemyPos);
        }
    }

    //添加加血效果
    public void addBlood(int blood)
    {
        this.blood += blood;
        if (this.blood > 100)
        {
            this.blood = 100;
        }
        
        bloodView.GetComponent<SrcBlood>().setBlood(this.blood, Color.red);
    }
    

    // 碰撞检测
    void OnCollisionEnter(Collision other)
    {
        string name = other.gameObject.name.ToLower();
        
        // Hits count only while alive, so later collisions in the same frame cannot kill twice.
        if (name.Contains("ballet") && blood > 0)
        {
            // 伤害
            if (!isOnDefuse)
            {
                blood -= other.gameObject.GetComponent<SrcBullat>().demage;
            }
            
            // 死亡
            if (blood <= 0)
            {
                // Destroy is deferred to the end of the frame, so transform.position is still
                // valid for the coin spawned below.
                died();

                // 积分
                foreach (var score in gameManager.scores)
                {
                    // The shell's name is the shooter's name plus "_ballet", so "enemy1" does not
                    // match "enemy10_ballet".
                    if (name.Equals(score.name + "_ballet"))
                    {
                        gameManager.addScore(score.name);
                        //生成金币
                        Instantiate(coin).transform.position = transform.position;
                        break;
                    }
                }

            }
            else
            {
                bloodView.GetComponent<SrcBlood>().setBlood(blood, Color.red);
            }

        }
    }

    public GameObject coin;//金币特效

    //死亡
    void died()
    {
        Destroy(gameObject);

        Transform boomObj = Instantiate(selfBoom);

        boomObj.position = transform.position;

        // The integer Range gives a yaw from -180 to 179 degrees.
        boomObj.Rotate(new Vector3(0, Random.Range(-180, 180), 0));
    }

    // 当前对象数据(子弹数据不用管)已从内存中移除,处理内存资源的释放
    void OnDestroy()
    {
        if (bloodView != null)
        {
            Destroy(bloodView.gameObject);
        }

        // name ("enemyN") is the tankList key GameManager uses to respawn this slot.
        gameManager.delTank(name);
    }

    /**
     * 更新敌人
     */
    void updateEnemy()
    {
        int tankNum = tanks.childCount;

        int tankIndex = UnityEngine.Random.Range(0, tankNum);//从这里开始找
        Transform enemyTemp = tanks.GetChild((tankIndex));

        // If the pick is this tank, no target is set and Update retries next frame. The target can
        // be the player or another enemy.
        if (enemyTemp.name != this.name)
        {
            enemy = enemyTemp;
        }
    }


    /**
     * 求角度
     */
    float lockAtPos(Vector3 pos)
    {
        Vector3 dir = pos - pitchBone.transform.position;

        // Yaw is the angle between the horizontal direction to the target and rollBone.forward,
        // signed by a cross product with pitchBone.forward. It is applied about rollBone's local x
        // axis.
        float rollAngle = Vector3.Angle(new Vector3(dir.x, 0f, dir.z), rollBone.forward);

        // 确定目标方向在本地坐标系的左还是右
        if (Vector3.Cross(dir.normalized, pitchBone.forward).y < 0)
            rollAngle = -rollAngle;

        rollBone.transform.Rotate(new Vector3(rollAngle, 0, 0));

        // A local copy, so each call restarts from the full this.pitchRange interval.
        Vector2 pitchRange = this.pitchRange;

        // 二分法求仰角
        float mid = pitchRange.x + (pitchRange.y - pitchRange.x) / 2;
        float a = 0;
        float b = 0;

        float destMid =0;

        // For -30 to 15 this runs while i < log2(90) ≈ 6.49, so 7 halvings shrink the 45-degree
        // interval to about 0.35 degrees.
        for (int i = 0; i < math.log2((this.pitchRange.y - this.pitchRange.x) * 2.0f); ++i)
        {
            // The emitter moves with the barrel, so the height gap a and the horizontal distance b
            // are measured again on every pass.
            dir = pos - emmiter.transform.position;
            a = -dir.y;
            dir.y = 0;

            b = dir.magnitude;
            // A negative mid uses theta = -mid. It takes the level range v²·sin(2θ)/g plus the +
            // root of A·x² + B·x + C = 0, with A = g/(2(v·cosθ)²), B = tanθ and C = -a. Other
            // angles use the root alone.
            if (mid < 0) 
            { 
                float theta = -mid / 180.0f * math.PI;
                destMid = speed * speed * math.sin(2 * theta) / -Physics.gravity.y;//射程

                float A = -Physics.gravity.y / (2 * math.pow(speed * math.cos(theta), 2));
                float B = math.sin(theta) / math.cos(theta);
                float C = -a;
                float x1 = (-B + math.sqrt(B * B - 4 * A * C)) / (2 * A);
                destMid += x1;
            
            } 
            else 
            {
                float theta = mid / 180.0f * math.PI;

                float A = -Physics.gravity.y / (2 * math.pow(speed * math.cos(theta), 2));
                float B = math.sin(theta) / math.cos(theta);
                float C = -a; 
                float x1 = (-B + math.sqrt(B * B - 4 * A * C)) / (2 * A);
                destMid = x1;
            }

            // 二分法调整仰角
            if (destMid > b) //落点比目标点远，说明射高了点，降低射角
            { 
                pitchRange.x = mid; 
                mid = pitchRange.x + (pitchRange.y - pitchRange.x) / 2;
            } 
            else // 落点没有目标点远，抬高射角
            { 
                pitchRange.y = mid; 
                mid = pitchRange.x + (pitchRange.y - pitchRange.x) / 2;
            }

            // Turns pitchBone about its local y axis by the gap between mid and its current local
            // y Euler angle.
            pitchBone.transform.Rotate(new Vector3( 0f,  mid - pitchBone.transform.localEulerAngles.y, 0));
        }
        
        
        // Positive mid returns 0. Otherwise it returns 2·v·sinθ/g: speed 30 at θ = 30° with
        // gravity -9.81 gives about 3.06 s.
        if (mid > 0)
        {
            return 0.0f;
        }
        else
        {
            float theta = -mid / 180.0f * math.PI;
            return -2.0f * speed * math.sin(theta) / Physics.gravity.y;
        }

    }

    private void roundPos(Vector3 pos)
    {
      if (GetComponent<Rigidbody>().velocity.magnitude < speedYuZhi)
      {
            transform.Rotate(new Vector3(0, angleSpeed * Time.deltaTime, 0));
      }
      else
      {
            // 求出roundDis方向偏移后的目标位置
            Vector3 dirEnemyToLocal = (transform.position - pos).normalized * roundDis;

            pos = pos + dirEnemyToLocal;

            // 求相对转向角
            var dirLocalToEnemy = pos - transform.position;
            float crossAngle = Vector3.Angle(transform.forward, dirLocalToEnemy);

            // 计算夹角
            if (Vector3.Cross(transform.forward, dirLocalToEnemy.normalized).y < 0)
                crossAngle = -crossAngle;

            // 坦克转向
            if (crossAngle > 0)
            {
                transform.Rotate(new Vector3(0, angleSpeed * Time.deltaTime, 0));
            }
            else
            {
                transform.Rotate(new Vector3(0, -angleSpeed * Time.deltaTime, 0));
            }
      }

      AddForce(P);
    }

    /***
     * 添加推进力
     */
    private void AddForce(float P)
    {
        // Thrust falls as speed rises: P 1200 at speed 4 gives 300, and at speed 2 gives 600,
        // which is clamped to maxForce 500. At rest P/0 is infinity and also becomes maxForce.
        force = P / GetComponent<Rigidbody>().velocity.magnitude;

        force = (force > maxForce || force < 0? maxForce : force);
        GetComponent<Rigidbody>().AddForce(force * transform.forward);
    }


    // 发射子弹
    void shut()
    {
        var bulletTemp = Instantiate(bullet, emmiter.transform.position, emmiter.transform.rotation);

        bulletTemp.velocity = speed * bulletTemp.transform.forward;

        // The "_ballet" suffix is what OnCollisionEnter looks for and how the kill is credited to
        // this tank.
        bulletTemp.gameObject.name = this.name + "_ballet";

        bulletTemp.GetComponent<SrcBullat>().demage = demage;

        // 发射声音
        shutSound.Play();
    }
}
