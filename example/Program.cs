// The start: does the engine's part on the stand-in (the scenes built in code, the prefabs, the
// frames, the player's hands) and prints what the screen shows during one session.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using mivilix;

/// <summary>
/// The scenes in build order, the prefabs, and the frames that the host plays; the tests use them too.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The six checkpoints sit on a circle of this radius round the origin, and the start grid is
	/// built near x = TrackRadius so that it lies on that circle.
	/// </summary>
	const float TrackRadius = 50;

	/// <summary>
	/// Must run before any scene loads. It empties the host and the saved prefs so each session
	/// starts from nothing, registers MainMenu as build index 0 and Race as 1, and stores five car
	/// prefabs under the paths that Resources.Load reads.
	/// </summary>
	public static void Setup ()
	{
		Host.Reset();
		PlayerPrefs.DeleteAll();
		Host.AddScene("MainMenu", MainMenu);
		Host.AddScene("Race", Race);
		Car("PlayerCars/Car_1", 180, "Player");
		Car("PlayerCars/Car_2", 200, "Player");
		Car("PlayerCars/Car_3", 220, "Player");
		Car("AICars/Rival_1", 170, "Untagged");
		Car("AICars/Rival_2", 190, "Untagged");
	}

	// canControl is off, as in the inspector: RaceManager.StartRace turns it on.
	static void Car (string path, float maxspeed, string tag)
	{
		// The object is named after the part of the path past the slash, so "PlayerCars/Car_1"
		// gives "Car_1", the resourceName the menu's first vehicle carries.
		GameObject car = new GameObject(path.Split('/')[1]) { tag = tag };
		car.AddComponent<CarTracker>();
		car.AddComponent<Rigidbody>();
		car.AddComponent<Collider>().radius = 1.5f;
		car.AddComponent<RCC_CarControllerV3>().maxspeed = maxspeed;
		// Host.Asset takes the car out of the scene, so it is only driven once a script
		// instantiates it.
		Host.Asset(path, car);
	}

	public static void MainMenu ()
	{
		Camera camera = Make<Camera>("Main Camera");
		camera.gameObject.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 1, -6);
		// Wire fills the script's fields here, while the scene is being built, so they are set
		// before Load wakes the scene's components and Awake runs.
		GUIManager gui = Wire(Make<GUIManager>("GUIManager"));
		gui.MenuCamera = camera;
		gui.MainPanel = new GameObject("MainPanel");
		gui.CarsPanel = Panel("CarsPanel");
		gui.LevelPanel = Panel("LevelPanel");
		gui.LoadingPanel = Panel("LoadingPanel");

		CarSelection selection = Wire(Make<CarSelection>("CarSelection"));
		selection.menuVehicles = new[] {
			Vehicle("Falcon", "Car_1", 0, 0, true, 0.6f),
			Vehicle("Viper", "Car_2", 5000, 200, false, 0.75f),
			Vehicle("Titan", "Car_3", 12000, 450, false, 0.9f) };
		selection.promptPanel = Panel("PromptPanel");
		selection.inAppPanel = Panel("InAppPanel");
		selection.Spawner = new GameObject("Spawner");
		// The Button here was made by Wire and named after its field, so Main can press it with
		// Click("raceButton").
		selection.raceButton.onClick.AddListener(() => gui._LoadLevel("Race"));
		new GameObject("Car_11");

		Wire(Make<RTM_Menu>("RTM_Menu")).PromptPanel = new GameObject("LobbyPrompt");
		GameObject ads = new GameObject("GoogleMobileAds");
		ads.AddComponent<GoogleMobileAdsDemoScript>();
		ads.AddComponent<UnityAdsExit>();
		Make<AdmobBanner>("AdmobBanner");
	}

	static CarSelection.MenuVehicle Vehicle (string name, string resourceName, int cash, int coins, bool unlocked, float speed)
	{
		// The other three stats each step down by 0.1 from speed: Viper at 0.75 gets acceleration
		// 0.65, handling 0.55 and braking 0.45.
		return new CarSelection.MenuVehicle { name = name, resourceName = resourceName, CashPrice = cash, CoinsPrice = coins, unlocked = unlocked,
			speed = speed, acceleration = speed - 0.1f, handling = speed - 0.2f, braking = speed - 0.3f };
	}

	public static void Race ()
	{
		RaceManager race = Wire(Make<RaceManager>("RaceManager"));
		race.state = RaceState.PRE_START;
		race.startTimestamp = 3;
		race.AICarObj = new[] { (GameObject)Resources.Load("AICars/Rival_1"), (GameObject)Resources.Load("AICars/Rival_2") };
		race.RaceUI = Make<RaceUI>("RaceUI").gameObject;
		// RaceUI starts hidden; Main prints the HUD only once it is active.
		race.RaceUI.SetActive(false);
		race.EndRacePanel = Panel("EndRacePanel");
		race.PausePanel = Panel("PausePanel");
		// Each button's object takes its handler's method name, so race.MainMenu gives a button
		// named "MainMenu", which is how Main clicks it.
		foreach (UnityAction action in new UnityAction[] { race.Pause, race.Resume, race.RestartGame, race.MainMenu, race.ResetCar })
			Make<Button>(action.Method.Name).onClick.AddListener(action);

		// A grid of two columns behind the start, facing Checkpoint1; the checkpoints go round a circle.
		for (int i = 0; i < 6; i++)
			new GameObject("Start" + i) { tag = "startposition" }.transform.position = new Vector3(TrackRadius - 2 + i % 2 * 4, 0, -5 - 6 * i);
		// Checkpoint i sits at i × 60° round the circle: Checkpoint1 at about (25, 0, 43.3) and
		// Checkpoint6 at about (50, 0, 0), just ahead of the grid, whose rows run at x = 48 and 52
		// from z = -5 back to -35.
		for (int i = 1; i <= 6; i++)
			Make<Checkpoint>("Checkpoint" + i).transform.position = new Vector3(TrackRadius * System.MathF.Cos(i * System.MathF.PI / 3), 0, TrackRadius * System.MathF.Sin(i * System.MathF.PI / 3));

		// Race builds its own Main Camera, tagged as the menu's was, with the follow script on it.
		USP_SmoothFollow follow = Make<USP_SmoothFollow>("Main Camera");
		follow.gameObject.tag = "MainCamera";
		follow.gameObject.AddComponent<Camera>();
		follow.rotationDamping = 3;
		follow.heightDamping = 2;
		Make<PosCamera>("PosCamera").transform.position = new Vector3(0, 10, 0);
		Make<AutoRotate>("Windmill").RotateSpeed = 45;
	}

	/// <summary>
	/// The new object joins the current scene at once, because the GameObject constructor adds it.
	/// </summary>
	static T Make<T> (string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// An inactive panel is skipped by GameObject.Find and FindObjectsOfType until a script shows
	/// it.
	/// </summary>
	static GameObject Panel (string name)
	{
		GameObject panel = new GameObject(name);
		panel.SetActive(false);
		return panel;
	}

	// As the inspector does: each Text, Image and Button field gets an object of its own, named after it.
	static T Wire<T> (T script) where T : Component
	{
		// GetFields sees only public fields of the type T as written at the call; a field of any
		// other type keeps its value.
		foreach (var field in typeof(T).GetFields())
			if (field.FieldType == typeof(Text) || field.FieldType == typeof(Image) || field.FieldType == typeof(Button))
				field.SetValue(script, new GameObject(field.Name).AddComponent(field.FieldType));
		return script;
	}

	public static void Click (string button)
	{
		// Find sees only active objects, so the button must be active; otherwise this throws
		// NullReferenceException.
		GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
	}

	// The race's settings, which no game script writes.
	public static void SaveRaceSettings (int laps, int opponents, float targetTime)
	{
		PlayerPrefs.SetInt("_Laps", laps);
		PlayerPrefs.SetInt("_Opponents", opponents);
		PlayerPrefs.SetFloat("_TargetTime", targetTime);
		PlayerPrefs.SetInt("_rewards", 250);
		PlayerPrefs.SetInt("_LevelNumb", 1);
		PlayerPrefs.SetString("LvlStage", "Stage1_Level");
	}

	/// <summary>
	/// Plays frames of 1/30 s. Before each, the player's hands and the physics steer every car whose
	/// control is on at its next checkpoint, at its top speed; a car whose control is off stays put.
	/// </summary>
	public static void Play (float seconds)
	{
		// Subtracting 0.5 rounds to the nearest frame count: one second gives 30 frames (frame <
		// 29.5), half a second gives 15.
		for (int frame = 0; frame < seconds * 30 - 0.5f; frame++)
		{
			// Cars are looked up afresh each frame, so cars instantiated during the race are
			// steered too.
			foreach (RCC_CarControllerV3 car in Object.FindObjectsOfType<RCC_CarControllerV3>())
			{
				// A controlled car needs a CarTracker with currentWaypoint set, or this line
				// throws.
				if (car.canControl)
					car.transform.LookAt(car.GetComponent<CarTracker>().currentWaypoint.transform);
				// maxspeed is in km/h and velocity in m/s: 180 / 3.6 = 50 m/s, about 1.67 m each
				// frame.
				car.GetComponent<Rigidbody>().velocity = car.canControl ? car.transform.forward * (car.maxspeed / 3.6f) : Vector3.zero;
			}
			Host.Frame(1 / 30f);
		}
	}
}

public static class Program
{
	static void Main ()
	{
		Scenes.Setup();
		// Load builds and wakes the menu at once; the second of frames that follows runs the
		// scripts' Start and Update.
		Application.LoadLevel("MainMenu");
		Scenes.Play(1);
		GUIManager gui = GUIManager.instance;
		// Indexing the first result throws if no active CarSelection is left.
		CarSelection selection = Object.FindObjectsOfType<CarSelection>()[0];
		Show("Main menu", gui.lblCoins, gui.labelCash, gui.labelLvl, selection.vehicleName, selection.LabelText);
		Scenes.Click("nextButton");
		Show("Next car", selection.vehicleName, selection.LabelText, selection.cashPrice, selection.coinsPrice);
		Scenes.Click("buyByCash");
		Show("Buy with cash", selection.promptText);
		// The prompt is closed before the next clicks.
		selection.ClosePromptPanel();
		Scenes.Click("prevButton");
		Scenes.Click("selectButton");
		Show("Chosen", selection.vehicleName, selection.LabelText);
		gui.SelectMode("Normal");
		Scenes.SaveRaceSettings(2, 3, 60);
		System.Console.WriteLine("Mode " + PlayerPrefs.GetString("_Mode") + ", 2 laps, 3 opponents");

		Scenes.Click("raceButton");
		RaceManager race = RaceManager.instance;
		string message = null;
		// At most 240 half-second steps, so 120 s of play, ending early once EndRacePanel is
		// shown.
		for (int step = 1; step <= 240 && !race.EndRacePanel.activeSelf; step++)
		{
			Scenes.Play(0.5f);
			// A message prints only when it changes, so each shows once.
			if (race.MassagesText.text != message)
				Show("Message", race.MassagesText);
			message = race.MassagesText.text;
			// Every fourth step, so the HUD prints every 2 s while RaceUI is active.
			if (race.RaceUI.activeSelf && step % 4 == 0)
				Show("HUD", race.TimeLbl, race.LapsLbl, race.PosLbl, race.MphLbl);
		}
		Show("Results", race.Winlose, race.EndPosition, race.EndTime, race.EndtargetTime, race.CoinsEarn, race.CoinsBonus, race.TotalCoins);

		Scenes.Click("MainMenu");
		Scenes.Play(0.5f);
		Show("Main menu", GUIManager.instance.lblCoins, GUIManager.instance.labelCash, GUIManager.instance.labelLvl);
	}

	static void Show (string step, params Text[] texts)
	{
		// Each text is labelled with its object's name, which Wire set to the field name: "Main
		// menu: lblCoins 0 | ...".
		System.Console.WriteLine(step + ": " + string.Join(" | ", texts.Select(text => text.gameObject.name + " " + text.text)));
	}
}
