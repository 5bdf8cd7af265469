/*
 * Drives a tank selection screen that shows one preview tank at a time, scales four stat bars
 * against a "best" entry, and lets the player buy tanks with coins or start the game. Tank stats
 * come from an XML text resource that is reloaded on every lookup, while coins, ownership and the
 * chosen tank index persist in PlayerPrefs. Start must run first, because it loads the best values
 * that updateTankShow divides by. Navigation and purchases both go through updateTankShow, which
 * replaces the preview object and refreshes the bars, the price and the lock image.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SrcGame : MonoBehaviour
{
    public Text scoreText;
    public List<GameObject> tanks;
    /// <summary>
    /// Index into tanks and suffix of the XML element name; for example, 2 selects tanks[2] and
    /// element tank2. The arrow handlers keep it within 0 to tanks.Count-1.
    /// </summary>
    private int nowTank = 0;

    // some parameters
    private static string tankDataPath = "tank_data";
    private float shut_range;
    private float shut_time;
    private int power;
    private int demage;
    private int price;
    private bool isOwn;

    // parameters of best
    private float shut_range_best;
    private float shut_time_best;
    private int power_best;
    private int demage_best;

    // image of tank parameters
    public Image powerImage;
    public Image demageImage;
    public Image shutRangeImage;
    public Image shutTimeImage;
    public int imageLenghMax;

    // pirce text image
    public Text coinText;
    public Text tankPrice;
    // if number of coin is not ehough for tank
    public Image lockImage;
    // print the waring
    public Text waring;
    public float waringTime;
    /// <summary>
    /// Seconds left before Update hides the warning; setWarning resets it to waringTime.
    /// </summary>
    private float waringTimeTemp;

    // Use this for initialization
    void Start()
    {
        // get current scene tank
        if (PlayerPrefs.HasKey("now_tank"))
        {
            nowTank = PlayerPrefs.GetInt("now_tank");
        }
        else
        {
            PlayerPrefs.SetInt("now_tank", nowTank);
        }

        // get best score 
        if (PlayerPrefs.HasKey("highest_score"))
        {
            scoreText.text = PlayerPrefs.GetInt("highest_score").ToString();
        }
        else
        {
            scoreText.text = "0";
        }
        // first tank is owned 
        setTankOwned("tank0",true);

        // These best values are the denominators for the stat bars, so they must be loaded before
        // updateTankShow runs.
        shut_range_best = getTankDataFloat("best", "shut_range");
        shut_time_best = getTankDataFloat("best", "shut_time");
        power_best = getTankDataInt("best", "power");
        demage_best = getTankDataInt("best", "demage");
        updateTankShow();
        // Called only to write the stored coin count into coinText; the returned value is
        // discarded.
        getCoinNum();
    }

    // Update is called once per frame
    void Update()
    {
        // wating waringing
        if (waringTimeTemp > 0)
        {
            // Counts down once per frame; once it reaches zero or below, every later frame keeps
            // the warning hidden.
            waringTimeTemp -= Time.deltaTime;
        }else
        {
            waring.enabled = false;
        }
    }

    public void setCoinNum(int coins)
    {
        PlayerPrefs.SetInt("coin", coins);
        coinText.text = coins.ToString();
    }

    public int getCoinNum()
    {
        int coins = PlayerPrefs.GetInt("coin");
        coinText.text = coins.ToString();
        return coins;
    }

    public void OnLeftClicked()
    {
        nowTank--;
        if(nowTank <=0 )
        {
            nowTank = 0;
        }
        updateTankShow();
    }
    public void OnRightClicked()
    {
        nowTank++;
        if(nowTank >= tanks.Count)
        {
            nowTank = tanks.Count - 1;
        }
        updateTankShow();
    }
    void updateTankShow()
    {
        // remove the last one if have
        GameObject lastTank = GameObject.Find("TankShow");
        // The preview is found by name, so naming each new clone TankShow below is what lets the
        // next call find and destroy it.
        if (lastTank)
        {
            Destroy(lastTank.gameObject);
        }
        // add new tank
        GameObject tempTank = GameObject.Instantiate(tanks[nowTank]);
        tempTank.name = "TankShow";
    
        // get the tank pars
        power = getTankDataInt("tank" + nowTank.ToString(), "power");
        demage = getTankDataInt("tank" + nowTank.ToString(), "demage");
        shut_range = getTankDataFloat("tank" + nowTank.ToString(), "shut_range");
        shut_time = getTankDataFloat("tank" + nowTank.ToString(), "shut_time");
        price = getTankDataInt("tank" + nowTank.ToString(), "price");

        isOwn = getTankOwned("tank" + nowTank.ToString());

        // change image by caculate
        float imagePower = (float)power /(float) power_best * imageLenghMax;
        // Each bar's x-scale is the stat as a fraction of the best value, times imageLenghMax; for
        // example, demage 30 against a best of 60 with a maximum of 4 gives a scale of 2.
        float imageDemage = (float)demage / (float)demage_best * imageLenghMax;
        float imageRange = shut_range / shut_range_best * imageLenghMax;
        // Shot time is inverted, best over current, so a shorter time gives a longer bar; for
        // example, a best of 0.5 and a current 1.0 with a maximum of 4 gives 2.
        float imageTime = shut_time_best / shut_time * imageLenghMax;

        powerImage.rectTransform.localScale = new Vector3(imagePower, 1, 1);
        demageImage.rectTransform.localScale = new Vector3(imageDemage, 1, 1);
        shutRangeImage.rectTransform.localScale = new Vector3(imageRange, 1, 1);
        shutTimeImage.rectTransform.localScale = new Vector3(imageTime, 1, 1);

        tankPrice.text = price.ToString();
        if (isOwn == true)
        {
            lockImage.enabled = false;
        }else
        {
            lockImage.enabled = true;
        }
    }
    public void OnBuyClicked()
    {
        if(getTankOwned("tank" + nowTank.ToString()) == false)
        {
            // The comparison is strict, so a coin count exactly equal to the price takes the
            // warning branch. The price is the one set by the last updateTankShow for this
            // nowTank.
            if (getCoinNum() > price)
            {
                setCoinNum(getCoinNum() - price);
                setTankOwned("tank" + nowTank.ToString(), true);
                updateTankShow();
            }
            else
            {
                setWarning("金币不足");
            }
        }else
        {
            setWarning("已拥有该坦克");
        }
    }
    public void OnFreeClicked()
    {

    }
    public void startGame()
    {
        if(getTankOwned("tank"+nowTank.ToString()) == false)
        {
            setWarning("请使用已解锁的坦克");
            return;
        }
        // LoadScene in Single mode finishes loading in a later frame, so the PlayerPrefs write
        // below still runs before the scene changes.
        SceneManager.LoadScene("start", LoadSceneMode.Single);

        PlayerPrefs.SetInt("now_tank", nowTank);
    }
    public void quitGame()
    {
        Application.Quit();   
    }
    public void setWarning(string text)
    {
        waring.text = text;
        waring.enabled = true;
        waringTimeTemp = waringTime;
    }

    /// <summary>
    /// Parses the whole resource on each call, finds the first child of the root item element named
    /// tankName, then the first child of that element named dataName. It returns 0 if either is
    /// missing, and int.Parse throws on non-integer text.
    /// </summary>
    public static int getTankDataInt(string tankName,string dataName)
    {
        int return_value = 0;
        TextAsset textAsset = Resources.Load(tankDataPath, typeof(TextAsset)) as TextAsset;
        XmlDocument tankData = new XmlDocument();
        tankData.LoadXml(textAsset.text);

        // get the item
        XmlNode root = tankData.SelectSingleNode("item");
        foreach (XmlElement tank in root.ChildNodes)
        {
            if (tank.Name.Equals(tankName))
            {
                foreach (XmlElement part in tank.ChildNodes)
                {
                    if (part.Name.Equals(dataName))
                    {
                        return_value = int.Parse(part.InnerText);
                        break;
                    }
                }
                break;
            }
        }
        return return_value;
    }
    /// <summary>
    /// Same lookup as getTankDataInt, but it parses with the invariant culture, so the decimal
    /// separator is '.' whatever the device locale; missing entries give 0.
    /// </summary>
    public static float getTankDataFloat(string tankName, string dataName)
    {
        float return_value = 0;
        TextAsset textAsset = Resources.Load(tankDataPath, typeof(TextAsset)) as TextAsset;
        XmlDocument tankData = new XmlDocument();
        tankData.LoadXml(textAsset.text);
        XmlNode root = tankData.SelectSingleNode("item");
        foreach (XmlElement tank in root.ChildNodes)
        {
            if (tank.Name.Equals(tankName))
            {
                foreach (XmlElement part in tank.ChildNodes)
                {
                    if (part.Name.Equals(dataName))
                    {
                        return_value = float.Parse(part.InnerText, CultureInfo.InvariantCulture);
                        break;
                    }
                }
                break;
            }
        }
        return return_value;
    }
    /// <summary>
    /// Ownership is stored under "owned_" plus the tank name as the string form of a bool, and
    /// bool.Parse reads back the True or False text that setTankOwned writes.
    /// </summary>
    public static bool getTankOwned(string name)
    {
        if (PlayerPrefs.HasKey("owned_" + name))
        {
            return bool.Parse(PlayerPrefs.GetString("owned_" + name));
        }
        else
        {
            PlayerPrefs.GetString("owned_" + name,"false");
            return false;
        }
    }
    public static void setTankOwned(string name,bool owned)
    {
        PlayerPrefs.SetString("owned_" + name, owned.ToString());
    }
}
