/*
 * Runs a single race scene as a singleton. Awake picks the race setup from fixed test values or
 * from PlayerPrefs, and Start spawns the player and opponents on the tagged start points. Each
 * Update then re-ranks the cars, advances race time and steps a state machine from countdown to
 * racing to finished. The state drives the HUD labels, and reaching FINISHED opens a delayed
 * results panel that shows coins and unlocks the next level in PlayerPrefs. Pause, resume, restart
 * and menu handlers change Time.timeScale, which freezes every deltaTime-based timer here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class RaceManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; USP_SmoothFollow reads CurrentPlayer through it.
    /// </summary>
    public static RaceManager instance;
    /// <summary>
    /// Every CarTracker in the scene, re-sorted each frame so that list order is race position.
    /// </summary>
    List<CarTracker> allPlayers = new List<CarTracker>();
    List<RCC_CarControllerV3> controller = new List<RCC_CarControllerV3>();

	void Awake ()
	{	
		Application.targetFrameRate = 60;
        instance = this;

		// Test mode uses fixed settings instead of the saved race setup.
		if (testMode) {
						RacerName = "Player";
						RacerCar = "Car_1";
						raceLaps = 1;
						Opponents = 5;
						PlayerPrefs.SetInt ("_rewards", 250);
						mode = GameMode.Normal;
				} else {


				RacerName = "Player";
				Opponents = PlayerPrefs.GetInt ("_Opponents");
				RacerCar = PlayerPrefs.GetString ("CarSelected");
				targetTime = PlayerPrefs.GetFloat ("_TargetTime");
				rewards = PlayerPrefs.GetInt ("_rewards");
				raceLaps = PlayerPrefs.GetInt ("_Laps");

				// A missing _Mode key or an unrecognised string leaves mode at its inspector
				// value.
				if (PlayerPrefs.HasKey ("_Mode")) {
						switch (PlayerPrefs.GetString ("_Mode")) {
						case "Normal":
								mode = GameMode.Normal;
								break;
						case "TimeAttack":
								mode = GameMode.TimeAttack;
								break;
						case "CheckPoint":
								mode = GameMode.CheckPoint;
								break;
						case "Elemination":
								mode = GameMode.Elemination;
								break;
						case "KnockOut":
								mode = GameMode.KnockOut;
								break;

						default:
								break;
						}

				}
		}
	}
    void Start()
	{
        waypointsContainer = GameObject.Find("Waypoints Container");
        spawner = GameObject.FindGameObjectsWithTag("startposition");
        // CreateCar runs before prestart is started, so every tracker is registered before the
        // countdown.
        CreateCar();

        // prestart moves state from LOBBYROOM to COUNTDOWN after 3 seconds; until then the state
        // switch does nothing.
        StartCoroutine("prestart");
	}

    public void CreateCar()
    {
        // The player always takes spawner[0], with the prefab loaded by the saved car name from
        // Resources/PlayerCars.
        CurrentPlayer = Instantiate(Resources.Load("PlayerCars/" + RacerCar), spawner[0].transform.position, spawner[0].transform.rotation) as GameObject;
		localCar = CurrentPlayer.GetComponent<CarTracker>();
        // Kept for the speed bar, which fills as speed / maxSpeed.
        maxSpeed = CurrentPlayer.GetComponent<RCC_CarControllerV3>().maxspeed;

		// TimeAttack is solo; other modes put Opponents AI cars on spawner[1] onward, so the scene
		// needs at least Opponents + 1 start points.
		if (mode != GameMode.TimeAttack) {
						for (int i = 0; i < Opponents; i++) {
								// The int upper bound is exclusive, so any prefab index can be
								// picked, repeats included.
								int AICarNum = Random.Range (0, AICarObj.Length);
								GameObject prefabobject = (GameObject)Instantiate (AICarObj [AICarNum], spawner [i + 1].transform.position, spawner [i + 1].transform.rotation);
								prefabobject.name = "Opponent " + i;
								// AI cars stay frozen until StartRace enables every controller.
								prefabobject.GetComponent<RCC_CarControllerV3> ().canControl = false;
						}
				}
       

        foreach (CarTracker c in FindObjectsOfType<CarTracker>())
        {
            allPlayers.Add(c);
            // Player and AI alike start aiming at Checkpoint1 in PRE_START.
            c.currentWaypoint = GameObject.Find("Checkpoint1").GetComponent<Checkpoint>();
            c.state = RaceState.PRE_START;
        }
    }

    void Update()
    {
        // Ranking runs before gameState, so the HUD and finish checks read this frame's positions.
        SortCars();

        // Counts from scene start; StartRace resets it to 0, so only racing time remains.
        raceTime += Time.deltaTime;

        gameState();

   
    }

    void SortCars()
    {
        // Uses CarTracker's own ordering; the first car after sorting gets position 1.
        allPlayers.Sort();

        int num = 1;
        foreach (CarTracker c in allPlayers)
        {
            c.currentPosition = num;
            num++;
        }

        // While the flag holds, a new wrongwaywait starts each frame, and the warning shows only
        // if the flag is still set 3 seconds later; a cleared flag hides it at once.
        if (CurrentPlayer.GetComponent<CarTracker>().WrongWay == true)
        {
            StartCoroutine("wrongwaywait");
        }
        else
        {
            WrongWay.gameObject.SetActive(false);
        }
      
    }

    public void StartRace()
    {
        Debug.Log("Start");
        state = RaceState.RACING;
        RaceUI.SetActive(true);
        raceTime = 0.0f;
        // Clears the GO text left by the countdown.
        MassagesText.text = string.Empty;
        foreach (CarTracker c in allPlayers)
        {
            c.state = RaceState.RACING;
        }

        foreach (RCC_CarControllerV3 c in FindObjectsOfType<RCC_CarControllerV3>())
        {
            c.canControl = true;
        }
    }
    public void StartCountdown()
    {
       
    }

    IEnumerator prestart()
    {
        yield return new WaitForSeconds(3);
        state = RaceState.COUNTDOWN;
    }

    IEnumerator raceResult()
    {
        yield return new WaitForSeconds(3);
        ResultsUI();
    }

    IEnumerator wrongwaywait()
    {
        yield return new WaitForSeconds(3);
        if (CurrentPlayer.GetComponent<CarTracker>().WrongWay == true)
        {
            WrongWay.gameObject.SetActive(true);
        }
        else
        {
            WrongWay.gameObject.SetActive(false);
        }

    }

    void gameState()
    {
		// In Normal mode the race ends when the player's tracker finishes, and only first place
		// counts as a win.
		if (mode == GameMode.Normal) {
            if (CurrentPlayer.GetComponent<CarTracker>().state == RaceState.FINISHED)
            {
                if (CurrentPlayer.GetComponent<CarTracker>().currentPosition == 1)
                {
                    winner = "Player";
                }
                else
                {
                    winner = null;
                }
                state = RaceState.FINISHED;

            }
		}else  if (mode == GameMode.KnockOut) {
            // KnockOut ends once winner holds "AI"; this class does not assign that value itself.
            if (winner == "AI")
            {
                state = RaceState.FINISHED;
            }
			
		}
			

        switch (state)
        {
            case RaceState.PRE_START:
                StartCoroutine("prestart");
                MassagesText.text = "READY";
                break;
            case RaceState.COUNTDOWN:
                // Counts at half speed, so the countdown lasts twice startTimestamp in seconds;
                // from 3 the "0" format rounds it to 3, 2, 1, then GO shows below 1 and racing
                // starts below 0.
                startTimestamp -= Time.deltaTime * 0.5f;
                MassagesText.text = startTimestamp.ToString("0");
                if (startTimestamp < 0)
                {
                    StartRace();
                }
                else if (startTimestamp < 1)
                {
                    MassagesText.text = "GO";
                }
                break;
            case RaceState.RACING:

					if (mode == GameMode.TimeAttack) {
						

						// Time left runs down only while racing; running out ends the race, and
						// FINISHED then shows the time-up text unless winner is Player.
						targetTime -= Time.deltaTime;
						TimeLeft.text = FormatTime (targetTime);

						if (targetTime < 0) {
								state = RaceState.FINISHED;
						}

				

					} else {
						TimeLeft.enabled = false;	
	
					}

                // This text is later copied into the results panel as the race time.
                TimeLbl.text = CurrentPlayer.GetComponent<CarTracker>().FormatTime(raceTime);
                LapsLbl.text = "Lap : " + CurrentPlayer.GetComponent<CarTracker>().lapsCompleted.ToString() + "/" + raceLaps;
                PosLbl.text = "Pos : " + CurrentPlayer.GetComponent<CarTracker>().currentPosition.ToString() + "/" + allPlayers.Count;


                MphLbl.text = CurrentPlayer.GetComponent<RCC_CarControllerV3>().speed.ToString("0") + "Km/H";
                // Fraction of top speed: 90 out of 180 fills half the bar.
                mphVal.fillAmount = CurrentPlayer.GetComponent<RCC_CarControllerV3>().speed / maxSpeed;

                

                break;
            case RaceState.FINISHED:
                if (winner == "Player")
                {
                    MassagesText.text = "RACE COMPLETED, YOU HAVE UNLOCKED NEW LEVEL";
                }
                else
                {
					if (mode == GameMode.TimeAttack) {
						MassagesText.text = "TIME ELAPSTED!!!";
					} else {
						MassagesText.text = "YOU NEED TO 1ST POSITION TO OPEN NEXT LEVEL!!!";
					}
                    Winlose.text = "YOU LOSE!!!";
                }
                // FINISHED persists, so the messages and hidden HUD are reapplied every frame.
                RaceUI.SetActive(false);
                // FINISHED lasts, so the results are started once.
                if (!resultStarted)
                {
                    resultStarted = true;
                    StartCoroutine("raceResult");
                }

                break;
            default:
                break;
        }


    }

    void ResultsUI()
    {
        EndRacePanel.SetActive(true);

        EndPosition.text = "Position : " + CurrentPlayer.GetComponent<CarTracker>().currentPosition + "/" + allPlayers.Count;
        EndTime.text = "Race Time : " + TimeLbl.text;
        EndtargetTime.text = "Target Time : " + targetTime;


        if (winner == "Player")
        {
            // A win gives a bonus of 50 to 99; with rewards 250 and a bonus of 70 the total reads
            // 320. The amounts are only displayed here.
            int Bonuspoint = Random.Range(50, 100);
            CoinsEarn.text = "Race Rewards : " + rewards;
            CoinsBonus.text = "Bonus Poins : " + Bonuspoint;
            int total = Bonuspoint + rewards;
            TotalCoins.text = "Total  : " + total;

            // The key is LvlStage followed by _LevelNumb + 1; a prefix "S" with level 3 writes
            // "S4" = "unlocked".
            int levelNumb = PlayerPrefs.GetInt("_LevelNumb") + 1;
            PlayerPrefs.SetString(PlayerPrefs.GetString("LvlStage") + levelNumb.ToString(), "unlocked");

        }
        else
        {
            // A loss gives a fixed 50 plus a bonus of 5 to 34.
            int Bonuspoint = Random.Range(5, 35);
            CoinsEarn.text = "Race Rewards : " + 50;
            CoinsBonus.text = "Bonus Poins : " + Bonuspoint;
            int total = Bonuspoint + 50;
            TotalCoins.text = "Total  : " + total;
        
        }

    }
    public void MainMenu()
    {
        // timeScale is reset because Pause sets it to 0 and the value carries into the loaded
        // scene.
        Application.LoadLevel("MainMenu");
        Time.timeScale = 1;
    }

    public void Pause()
    {
        PausePanel.SetActive(true);
        // A zero timeScale makes deltaTime 0, freezing raceTime, the countdown, targetTime and the
        // WaitForSeconds coroutines.
        Time.timeScale = 0;
    }
    public void ResetCar()
    {

        // Turns the car to face its current checkpoint from where it is, then moves it above that
        // checkpoint with its velocity cleared.
        CurrentPlayer.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // Facing is set before the move, since from the checkpoint's own position there is no
        // direction to look along.
        CurrentPlayer.transform.LookAt(CurrentPlayer.GetComponent<CarTracker>().currentWaypoint.transform.position);
        CurrentPlayer.transform.position = CurrentPlayer.GetComponent<CarTracker>().currentWaypoint.transform.position;
        CurrentPlayer.transform.position += new Vector3(0, 0.5f, 0);
    }

    public void RestartGame()
    {
        Application.LoadLevel(Application.loadedLevel);
        Time.timeScale = 1;
    }
    public void Resume()
    {
        PausePanel.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Splits seconds into mm:ss:mmm: 75.25 gives 1 minute, 15 seconds and 250 ms, so "01:15:250".
    /// Used for TimeLeft.
    /// </summary>
    public string FormatTime(float time)
    {
        int intTime = (int)time;
        int minutes = intTime / 60;
        int seconds = intTime % 60;
        float fraction = time * 1000;
        fraction = (fraction % 1000);
        string timeText = System.String.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, fraction);
        return timeText;
    }

    public enum GameMode
    {
        Normal,
        TimeAttack,
        CheckPoint,
        Elemination,
        KnockOut
    }

    [Header("RACE COMPONENT")]
    public GameObject CurrentPlayer;
    CarTracker localCar;
    public GameObject[] AICarObj;
    public GameObject[] spawner;
    public GameObject[] navObj;
    public GameObject waypointsContainer;
    public GameObject RaceUI;
    public GameObject EndRacePanel,PausePanel;

    [Header("Race UI")]
    public Text LapsLbl;
    public Text PosLbl,TimeLbl,TimeLeft, MassagesText,MassagesInfo,WrongWay,MphLbl;
	public Image mphVal;
  
    float maxSpeed;
    bool resultStarted;

    [Header("Result UI")]
    public Text Winlose;
    public Text EndTime, EndtargetTime,EndPosition,BestLap,CoinsEarn,CoinsBonus,TotalCoins;
    

    [Header("Race Config")]
    public int rewards;
    public int Opponents;
    public int raceLaps;
    public float raceTime;
    public float targetTime;    
   /// <summary>
   /// Countdown start value, reduced at half speed during COUNTDOWN.
   /// </summary>
   public  double startTimestamp;
    public GameMode mode;
    /// <summary>
    /// Race-wide state; each car's tracker keeps its own.
    /// </summary>
    public RaceState state = RaceState.LOBBYROOM;

    [Header("Racer Info")]
    public string RacerName;
    public string RacerCar;
    public bool testMode;
    /// <summary>
    /// "Player" marks a win and is read by gameState and ResultsUI.
    /// </summary>
    public string winner;
}
