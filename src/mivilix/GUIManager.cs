/*
 * Drives the main menu and exposes itself through a static instance set in Awake, so other scripts
 * such as the car selection can refresh its labels. On Start it recomputes the player level from
 * TotalExp, shows the saved coins, cash and level, and applies the saved quality level. Each frame
 * it hides the ad object once ads have been removed. The remaining public methods are one-line
 * wrappers for activating objects, loading scenes, opening URLs, saving the mode and quitting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace mivilix{
public class GUIManager : MonoBehaviour {

    public static GUIManager instance;
    public GameObject MainPanel,CarsPanel,LevelPanel;
    public Text lblCoins;
	public Text labelCash;
    public Text labelLvl;
    public Camera MenuCamera;
    
    public Text ExpPoins;
    public GameObject LoadingPanel;
   
    /// <summary>
    /// Awake this instance.
    /// </summary>
	void Awake () {

        Application.targetFrameRate = 60;
        // Assigned in Awake, so scripts that call updateCoinsLabel from their own Start find it
        // already set.
        instance = this;

    }


    /// <summary>
    /// Start this instance.
    /// </summary>
	void Start () {
        
        checkUserLevel();
        updateCoinsLabel();
        // An unset key reads as 0, which is the lowest quality level.
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("_QualityLevel"));
    }


    /// <summary>
    /// Update this instance.
    /// </summary>
	void Update () {
        removeAds();
    }



    public void updateCoinsLabel()
    {
        int coins = PlayerPrefs.GetInt("totalCoins");
        lblCoins.text = coins.ToString();
		int cash = PlayerPrefs.GetInt("totalCash");
		labelCash.text = cash.ToString();
        int lvl = PlayerPrefs.GetInt("totalLevel");
        labelLvl.text ="Lvl :" + lvl.ToString();
        Debug.Log("total exp" + PlayerPrefs.GetInt("TotalExp"));
    }


    public void removeAds()
    {
        if (PlayerPrefs.GetInt("removeAds") == 1)
        {
            if (GameObject.Find("GoogleMobileAds") != null)
            {
                // Once deactivated, the object is no longer found by Find, so later frames skip
                // this step.
                GameObject.Find("GoogleMobileAds").SetActive(false);
            }

        }
        else
        {
            
        }
    }

    public void QuitGame()
    {
        if (PlayerPrefs.GetInt("removeAds") == 1)
        {
            Application.Quit();
            Debug.Log("Quit game");
        }
        else
        {
            

            // Unless ads are removed, quitting shows a rewarded ad through UnityAdsExit instead of
            // exiting here.
            GameObject.Find("GoogleMobileAds").GetComponent<UnityAdsExit>().ShowRewardedAd();
        }

    }


    /// <summary>
    /// Under 1000 exp gives level 1, 1501–2250 gives 2, 2251–3500 gives 3, 3501–4700 gives 4, and
    /// above 4700 gives 5. Higher thresholds are tested first so each value lands on its highest
    /// level. Values from 1000 to 1500 match no branch, so an exp of 1200 leaves totalLevel as
    /// saved.
    /// </summary>
    void checkUserLevel()
    {
        if (PlayerPrefs.GetInt("TotalExp") < 1000)
        {
            PlayerPrefs.SetInt("totalLevel", 1);
        }
        else if (PlayerPrefs.GetInt("TotalExp") > 4700)
        {
            PlayerPrefs.SetInt("totalLevel", 5);
        }
        else if (PlayerPrefs.GetInt("TotalExp") > 3500)
        {
            PlayerPrefs.SetInt("totalLevel", 4);
        }
        else if (PlayerPrefs.GetInt("TotalExp") > 2250)
        {
            PlayerPrefs.SetInt("totalLevel", 3);
        }
        else if (PlayerPrefs.GetInt("TotalExp") > 1500)
        {
            PlayerPrefs.SetInt("totalLevel", 2);
        }
        else
        {

        }
    }

    public void _SetTrue(GameObject target)
    {
        target.SetActive(true);
    }

    public void _SetFalse(GameObject target)
    {
        target.SetActive(false);
    }

    public void _ToggleObject(GameObject target)
    {
        target.SetActive(!target.activeSelf);
    }
    public void _LoadLevel(string name)
    {
        SceneManager.LoadScene(name);
    }
    public void _OpenURL(string val)
    {
        Application.OpenURL(val);
    }



	
	public void SelectMode(string gameMode){
        PlayerPrefs.SetString("_Mode", gameMode);
        Debug.Log(PlayerPrefs.GetString("_Mode"));
	}



    public void _Exit()
    {
        Application.Quit();
    }



}

}
