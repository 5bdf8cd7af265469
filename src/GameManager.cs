/*
 * Runs one battle round: it scatters trees and stones, spawns the player and a fixed set of named
 * enemy tanks, and respawns any that are gone. Tank scripts report deaths through delTank and
 * kills through addScore, which keeps scores sorted and mirrored into one Text row per tank. The
 * player's lives are held in remakeTimesTemp. addPlayer spends one per spawn, and once none are
 * left it shows the game-over panel and saves the best score. Coins and the best score persist in
 * PlayerPrefs, and timers in Update drive respawns and power-up drops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Unity.Mathematics;
using Color = UnityEngine.Color;

public class GameManager : MonoBehaviour
{
  /// <summary>
  /// Number of enemy slots. Their names run from "enemy1" to "enemyN" and are the keys of tankList,
  /// enemyTypes and scores.
  /// </summary>
  public int enemyNum = 5;

  /// <summary>
  /// Lives per game. Start spends one on the first spawn, so 5 gives the first tank plus four
  /// respawns.
  /// </summary>
  public int remakeTimes = 5;

  public uint scorePTank  = 10U;

  public GameObject tree;

  public GameObject stone;

  public GameObject plane;

  public GameObject tanks;

  // 坦克prefab列表
  public List<GameObject> enemyPrefabs;

  public List<GameObject> playerPrefabs;

  // 玩家的坦克类型
  public int nowTank = 0;

  //剩余重新生成机会的次数
  int remakeTimesTemp = 0;

  public GameObject scoreContant;//得分展板物体
  
  public Text scoreText;//文本

  public Transform lifeList;

  public RectTransform lifeLeftImage;

  public Image shutImage;

  public Text shutText;

  public Image demageImage;

  public Text demageText;

  public Image defuseImage;

  public Text defuseText;
  

  //生命指示图片列表
  List<RectTransform> lifeLefts;

  List<Text> scoreList;//每个坦克的得分

  public Text gameoverScoreText;//gameover分数设置

  public GameObject gameoverPanel;//gameover界面物体


  void Start()
  {
    // Must be set before addPlayer below, which shows the game-over panel instead of spawning when
    // this is zero.
    remakeTimesTemp = remakeTimes;
    if (SystemInfo.operatingSystem.ToLower().Contains("windows"))
    {
      osNow = OSType.WINDOWS;
    }
    else if (SystemInfo.operatingSystem.ToLower().Contains("android"))
    {
      osNow = OSType.ANDROID;
    }

    // A missing key gives 0, so the first prefab is used. The index also selects the "tank" +
    // index stats in addPlayer.
    nowTank = PlayerPrefs.GetInt("now_tank");

    // Runs before any tank spawns and keeps clutter off the origin, where addPlayer places the
    // player.
    updateEnv();
 
    lifeLefts = new List<RectTransform>();
    scores = new List<Score>();
    scoreList = new List<Text>();
    tankList = new Dictionary<string, bool>();
    enemyTypes = new Dictionary<string, int>();

    // scores and scoreList start in the same order, but updateScoreList re-sorts scores and
    // rewrites rows by position, so row i shows the i-th best tank, not a fixed one.
    scores.Add(new Score("player", 0));
    tankList.Add("player", false);

    Text tmp = Instantiate(scoreText);

    tmp.text = "player: " + 0.ToString();

    tmp.transform.SetParent(scoreContant.transform);

    scoreList.Add(tmp);

    for (int i = 1; i <= enemyNum; ++i)
    {
      // Each slot gets a random prefab index from 0 to Count-1 once. addEnemy reuses it on every
      // respawn, so a slot keeps its tank type all game.
      enemyTypes.Add("enemy" + i.ToString(), UnityEngine.Random.Range(0, enemyPrefabs.Count));
      scores.Add(new Score("enemy" + i.ToString(), 0));
      tankList.Add("enemy" + i.ToString(), false);
      tmp = Instantiate(scoreText);

      tmp.text = "enemy" + i.ToString() + ": " + 0.ToString();

      tmp.transform.SetParent(scoreContant.transform);

      scoreList.Add(tmp);
    }

    addPlayer();
    // Repeats addEnemy until the tanks container holds at least enemyNum + 1 children. One call
    // already spawns every free slot.
    while (enemyNum + 1 > tanks.transform.childCount)
    {
      addEnemy();
    }

    // Called here to show the saved coin count.
    getCoinNum();
  }

  public enum OSType
  {
    WINDOWS = 1,

    ANDROID = 2
  }
  
  public OSType osNow;

  public Text debugText;

  public void showDebugInfo(string text)
  {
    debugText.text = text;
  }

  public Text coinText;

  public void setCoinNum(int coins)
  {
    PlayerPrefs.SetInt("coin", coins);

    coinText.text = coins.ToString();
  }

  public int getCoinNum()
  {
    int coins = 0;

    if (PlayerPrefs.HasKey("coin"))
    {
      coins = PlayerPrefs.GetInt("coin");

      coinText.text = coins.ToString();
    }
    
    return coins;
  }
  
  float updateEnemyTime = 0.0f;

  Dictionary<string, int> enemyTypes;

  float updatePlayerTime = 0.0f;

  public List<Score> scores;

  Dictionary<string, bool> tankList;

  void Update()
  {
    updateEnemyTime += Time.deltaTime;

    // While the player is dead, a 2-second timer calls addPlayer. When no lives remain, that call
    // reopens the game-over panel every 2 seconds.
    if (!tankList["player"])
    {
      updatePlayerTime += Time.deltaTime;
      if (updatePlayerTime > 2)
      {
        addPlayer();
        
        updatePlayerTime = 0.0f;
      }
    }

    // Every 2 seconds addEnemy respawns all enemy slots that delTank has freed.
    if (updateEnemyTime > 2)
    {
      updateEnemyTime = 0.0f;
      
      addEnemy();
    }

    gainTool();
  }

  float gainToolTimeTemp = 0;

  public float gainToolTime = 10.0f;

  public List<GameObject> tools;//道具列表

  public int toolsTotalNum = 5;//道具同屏数量上限

  private void gainTool()
  {
    gainToolTimeTemp += Time.deltaTime;

    // With gainToolTime 10, one drop is tried every 10 seconds. The timer restarts even when the
    // Tools container is full, so the next try waits a whole interval.
    if (gainToolTimeTemp > gainToolTime)
    {
      gainToolTimeTemp = 0.0f;

      if (GameObject.Find("Tools").transform.childCount < toolsTotalNum)
      {
        int toolIndex = UnityEngine.Random.Range(0, tools.Count);

        Vector3 areaSize = plane.GetComponent<UnityEngine.Renderer>().bounds.size;

        Vector3 pos = new Vector3(0, 0.6f, 0);

        // Keeps a 1-unit margin from the plane's edges: a plane 20 units wide gives x in [-9, 9].
        pos.x = UnityEngine.Random.Range(-areaSize.x / 2 + 1, areaSize.x / 2 - 1);

        pos.z = UnityEngine.Random.Range(-areaSize.z / 2 + 1, areaSize.z / 2 - 1);

        GameObject tool = Instantiate(tools[toolIndex]);

        tool.transform.position = pos;

        tool.transform.SetParent(GameObject.Find("Tools").transform);
      }
    }
    
  }

  public void setShutImageAlpha(float alpha)
  {
    // A white tint with the given alpha, so 0 hides the icon and 1 shows it fully.
    shutImage.color = new Color(1, 1, 1, alpha);
  }

  public void setShutNum(float num)
  {
    // "F1" gives one decimal, e.g. 3 becomes "3.0". The defuse and damage counters below work the
    // same way.
    shutText.text = num.ToString("F1");
  }

  public void setDefuseImageAlpha(float alpha)
  {
    defuseImage.color = new Color(1, 1, 1, alpha);
  }

  public void setDefuseTextNum(float num)
  {
    defuseText.text = num.ToString("F1");
  }

  public void setDemageImageAlpha(float alpha)
  {
    demageImage.color = new Color(1, 1, 1, alpha);
  }

  public void setDemageTextNum(float num)
  {
    demageText.text = num.ToString("F1");
  }

  public void addRemakeTimes()
  {
    remakeTimesTemp += 1;
    // Caps the count at remakeTimes - 1. With remakeTimes 5, a call at 4 stays at 4 and a call at
    // 2 gives 3.
    if (remakeTimesTemp > remakeTimes - 1)
    {
      remakeTimesTemp = remakeTimes - 1;
    }

    updateLifeLeft();
  }

  // 用生命指示器指示剩余重来次数
  private void updateLifeLeft()
  {
    for (int i = 0; i < lifeList.childCount; ++i)
    {
      // Destroy takes effect at the end of the frame, so the children stay in place while this
      // loop walks them by index.
      Destroy(lifeList.GetChild(i).gameObject);
    }

    // Draws remakeTimesTemp + 1 icons spaced 90 units apart: with 2 left, they sit at x = 0, 90
    // and 180.
    for (int i = 0; i <= remakeTimesTemp; ++i)
    {
      RectTransform item = Instantiate(lifeLeftImage);

      item.SetParent(lifeList);

      item.transform.localPosition = new Vector3(90 * i, item.transform.position.y, 0 );
    }
  }

  // update score list
  private void updateScoreList()
  {
    // Sorting first pairs Text row i with the i-th highest score, and rows 0 to 2 get the
    // highlight colour.
    sortScore();

    for (int i = 0; i < scoreList.Count; ++i)
    {
      scoreList[i].text = scores[i].name + ": " + scores[i].score.ToString();

      if (i < 3)
      {
        scoreList[i].color = new Color(1, 0.2f, 0);
      }
      else
      {
        scoreList[i].color = new Color(0, 0, 0);
      }

    }

  }

  
  // sort score
  private void sortScore()
  {
    // 按得分降序
    scores.Sort((Score x, Score y) => y.score.CompareTo(x.score));
  }


  /** gamecrover*/
  // 游戏结束重玩
  public void OnGameoverContinueClicked()
  {
    // Restores full lives. addPlayer then hides the panel and spends one on the new tank.
    remakeTimesTemp = remakeTimes;

    addPlayer();
  }

  //游戏结束返回
  public void OnGameoverEndClicked()
  {
    SceneManager.LoadScene("001");
  }


  /**关于玩家坦克的操作*/
  // 添加玩家坦克
  private void addPlayer()
  {
    // remakeTimesTemp counts the spawns still allowed, and 0 means game over.
    if (remakeTimesTemp > 0)
    {
      gameoverPanel.SetActive(false);

      GameObject player = Instantiate(playerPrefabs[nowTank]);


      player.transform.position = new Vector3(0, 1.001f, 0);

      player.transform.SetParent(GameObject.Find("Tanks").transform);

      // The name "player" is how tankList, the scores entry and SrcCoin's pickup check find this
      // tank.
      player.name = "player";

      remakeTimesTemp -= 1;

      tankList["player"] = true;

      updateLifeLeft();

      // Stats come from SrcGame under "tank" + nowTank. shut_range goes to setShutMax unscaled,
      // while addEnemy multiplies it by 10.
      player.GetComponent<TankControlor>().P = SrcGame.getTankDataInt("tank" + nowTank.ToString(), "power");
      player.GetComponent<TankControlor>().demage = SrcGame.getTankDataInt("tank" + nowTank.ToString(), "demage");
      player.transform.Find("转台").gameObject.GetComponent<SrcRoll>().shutTime = SrcGame.getTankDataFloat("tank" + nowTank.ToString(), "shut_time");
      player.transform.Find("转台").gameObject.GetComponent<SrcRoll>().setShutMax(SrcGame.getTankDataFloat("tank" + nowTank.ToString(), "shut_range"));
    }
    else
    {
      gameoverPanel.SetActive(true);

      for (int i = 0; i < scores.Count; ++i)
      {
        // Only the "player" entry is shown. Its score is written to "highest_score" when that key
        // is missing or holds less, cast to int.
        if (scores[i].name.Equals("player"))
        {
          gameoverScoreText.text = "得分：" + scores[i].score.ToString();
          
          if (PlayerPrefs.HasKey("highest_score"))
          {
            if (PlayerPrefs.GetInt("highest_score") < scores[i].score)
            {
              PlayerPrefs.SetInt("highest_score", (int)scores[i].score);
            }
          }
          else
          {
            PlayerPrefs.SetInt("highest_score", (int)scores[i].score);
          }

          break;
        }
      }
    }
  }

  
  // 添加积分
  public void addScore(string name= "player")
  {
    for (int i = 0; i < scores.Count; ++i)
    {
      // Adds scorePTank to the first entry with a matching name and re-sorts the board. An unknown
      // name changes nothing.
      if (scores[i].name.Equals(name))
      {
        scores[i].score += scorePTank;

        updateScoreList();

        break;
      }
    }
  }

  /**关于对方坦克的操作*/
  // 添加敌方坦克
  private void addEnemy()
  {
    for (int i = 1; i <= enemyNum; ++i)
    {
      // Every slot marked free is spawned, so several enemies can appear in one call.
      if (!tankList["enemy"+i.ToString()])
      {
        int enemyType = enemyTypes["enemy"+i.ToString()];

        Vector3 areaSize =plane.GetComponent<UnityEngine.Renderer>().bounds.size;

        Vector3 pos = new Vector3(0, 1.01f, 0);

        // Uses the same 1-unit inset as tool drops, at a random yaw. The origin is not kept clear
        // here.
        pos.x = UnityEngine.Random.Range(-areaSize.x / 2 + 1, areaSize.x / 2 - 1);

        pos.z = UnityEngine.Random.Range(-areaSize.z / 2 + 1, areaSize.z / 2 - 1);

        float rotation_y = UnityEngine.Random.Range(0, 360);

        GameObject enemy = Instantiate(enemyPrefabs[enemyType]);

        enemy.transform.Rotate(new Vector3(0, rotation_y, 0));

        enemy.transform.position = pos;

        enemy.transform.parent = tanks.transform;

        enemy.name = "enemy"+i.ToString();

        tankList["enemy"+i.ToString()] = true;

        // Stats are read with the slot's fixed type. The range is scaled by 10 before ScrEnemy
        // compares it with its target distance.
        enemy.GetComponent<ScrEnemy>().P = SrcGame.getTankDataInt("tank" + enemyType.ToString(), "power");
        enemy.GetComponent<ScrEnemy>().demage = SrcGame.getTankDataInt("tank" + enemyType.ToString(), "demage");
        enemy.GetComponent<ScrEnemy>().shutTime = SrcGame.getTankDataFloat("tank" + enemyType.ToString(), "shut_time");
        enemy.GetComponent<ScrEnemy>().shutRange = SrcGame.getTankDataFloat("tank" + enemyType.ToString(), "shut_range") * 10;
      }
    }
    
    
  }

  // 删除坦克事件
  public void delTank(string name)
  {
    // Frees the slot so the Update timers respawn it. ScrEnemy calls this from OnDestroy with its
    // object name.
    tankList[name] = false;
  }
  
  
  // 生成花草树木之类得环境
  private void updateEnv()
  {
    // Places 50 objects. Random.Range(0, 2) gives 0 for a tree or 1 for a stone.
    for (int i = 0; i < 50; ++i)
    {
      // 环境种类
      int envType = UnityEngine.Random.Range(0, 2);

      // 战场范围
      Vector3 areaSize =plane.GetComponent<UnityEngine.Renderer>().bounds.size;

      // 环境位置
      Vector3 pos = new Vector3(0, 0.5f, 0);
      pos.x = UnityEngine.Random.Range(-areaSize.x / 2 + 1, areaSize.x / 2 - 1);
      pos.z = UnityEngine.Random.Range(-areaSize.z / 2 + 1, areaSize.z / 2 - 1);

      // Anything landing within 2 units of the origin on both axes is moved to (3, 3), which keeps
      // the player's spawn point clear.
      if ((math.abs(pos.x) < 2) && (math.abs(pos.z) < 2))
      {
        pos.x = 3;

        pos.z = 3;
      }

      // 旋转
      float rotation_y = UnityEngine.Random.Range(0, 360);

      // 生成环境
      GameObject envObj;

      // Trees turn about their local z axis and stones about their local y axis.
      if (envType == 0)
      {
        envObj = Instantiate(tree);

        // 随机旋转
        envObj.transform.Rotate(new Vector3(0, 0, rotation_y));
      }
      else
      {
        envObj = Instantiate(stone);

        // 随机旋转
        envObj.transform.Rotate(new Vector3(0, rotation_y, 0));
      }

      envObj.transform.position = pos;
    }
  }
}
