/*
 * Tests of the race scene. Race writes the car, mode, laps, opponents and target time into
 * PlayerPrefs and then loads Race; Inspector builds the same scene through Host.AddScene so a
 * RaceManager field can be changed before it wakes. The tests step the game in fixed frames with
 * Scenes.Play or PlayUntil, and then check RaceManager's state and HUD texts, each car's
 * CarTracker, and the cameras and props. Parallel runs are turned off because every test reloads
 * scenes and shares static input, time and prefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The scripts share the engine's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RaceTests
{
	// The race as the player starts it: settings saved, then the scene loaded.
	internal static RaceManager Race (string mode = "Normal", int laps = 1, int opponents = 2, float targetTime = 60, string car = "Car_1")
	{
		Scenes.Setup();
		// Every setting is saved before LoadLevel, so it is already in PlayerPrefs when the race
		// scene loads.
		PlayerPrefs.SetString("CarSelected", car);
		PlayerPrefs.SetString("_Mode", mode);
		Scenes.SaveRaceSettings(laps, opponents, targetTime);
		Application.LoadLevel("Race");
		return RaceManager.instance;
	}

	// The race scene with an inspector value set before it wakes.
	static RaceManager Inspector (Action<RaceManager> set)
	{
		// The scene is made normally by Scenes.Race, and set runs on the first RaceManager found
		// before any frame is played.
		Host.AddScene("Inspector", () => { Scenes.Race(); set(Object.FindObjectsOfType<RaceManager>()[0]); });
		Application.LoadLevel("Inspector");
		return RaceManager.instance;
	}

	static void PlayUntil (Func<bool> done)
	{
		// The cap of 3000 frames at 1/30 s is 100 s of game time, so a race that never finishes
		// stops the loop rather than hanging. done is checked before each frame.
		for (int frame = 0; frame < 3000 && !done(); frame++)
			Scenes.Play(1 / 30f);
	}

	static RCC_CarControllerV3 Controller (RaceManager race)
	{
		return race.CurrentPlayer.GetComponent<RCC_CarControllerV3>();
	}

	[Fact]
	public void SetUpComesFromSavedSettingsOrTestMode ()
	{
		RaceManager race = Race("KnockOut", 3, 2, 90, "Car_2");
		Scenes.Play(0.1f);
		// KnockOut pays 250 as its rewards, the same amount testMode saves below.
		Assert.Equal(("Car_2", 3, 2, 90f, 250, RaceManager.GameMode.KnockOut), (race.RacerCar, race.raceLaps, race.Opponents, race.targetTime, race.rewards, race.mode));
		GameObject[] starts = GameObject.FindGameObjectsWithTag("startposition");
		Assert.Equal("Car_2(Clone)", race.CurrentPlayer.name);
		Assert.Equal(starts[0].transform.position, race.CurrentPlayer.transform.position);
		// The player takes the first start position and Opponent 1 the third.
		Assert.Equal(starts[2].transform.position, GameObject.Find("Opponent 1").transform.position);
		// 3 trackers: the player plus 2 opponents, all heading first for Checkpoint1.
		Assert.Equal(3, Object.FindObjectsOfType<CarTracker>().Length);
		Assert.All(Object.FindObjectsOfType<CarTracker>(), tracker => Assert.Equal("Checkpoint1", tracker.currentWaypoint.name));

		race = Inspector(r => r.testMode = true);
		Scenes.Play(0.1f);
		// testMode ignores the saved settings: Car_1, 1 lap, 5 opponents, Normal, hence 6
		// trackers.
		Assert.Equal(("Car_1", 1, 5, RaceManager.GameMode.Normal), (race.RacerCar, race.raceLaps, race.Opponents, race.mode));
		Assert.Equal(250, PlayerPrefs.GetInt("_rewards"));
		Assert.Equal(6, Object.FindObjectsOfType<CarTracker>().Length);
	}

	[Fact]
	public void StartCountsDownAtHalfSpeedThenRaces ()
	{
		RaceManager race = Race();
		Scenes.Play(2);
		// Timeline of the start: READY at 2 s, "2" during COUNTDOWN at 5 s, GO at 8 s with the HUD
		// hidden and controls locked, RACING by 9.5 s with at most 0.5 s on the race clock.
		Assert.Equal("READY", race.MassagesText.text);
		Scenes.Play(3);
		Assert.Equal(RaceState.COUNTDOWN, race.state);
		Assert.Equal("2", race.MassagesText.text);
		Scenes.Play(3);
		Assert.Equal("GO", race.MassagesText.text);
		Assert.False(race.RaceUI.activeSelf);
		Assert.False(Controller(race).canControl);
		Scenes.Play(1.5f);
		Assert.Equal(RaceState.RACING, race.state);
		Assert.True(race.RaceUI.activeSelf);
		Assert.All(Object.FindObjectsOfType<RCC_CarControllerV3>(), car => Assert.True(car.canControl));
		Assert.InRange(race.raceTime, 0, 0.5f);
	}

	[Fact]
	public void TrackingFollowsCheckpointsLapsPositionsAndWrongWay ()
	{
		RaceManager race = Race(laps: 2);
		Scenes.Play(9.5f);
		CarTracker player = race.CurrentPlayer.GetComponent<CarTracker>();
		Assert.Equal("Pos : 1/3", race.PosLbl.text);

		// Turned round and held, the player falls to last; the warning waits 3 s.
		Controller(race).canControl = false;
		race.CurrentPlayer.transform.Rotate(0, 180, 0);
		Scenes.Play(1);
		// The flag is set as soon as the car faces away from its checkpoint, but the warning only
		// shows between 3 and 3.5 s later.
		Assert.True(player.WrongWay);
		Assert.False(race.WrongWay.gameObject.activeSelf);
		Scenes.Play(2.5f);
		Assert.True(race.WrongWay.gameObject.activeSelf);
		Assert.Equal("Pos : 3/3", race.PosLbl.text);

		Controller(race).canControl = true;
		List<string> passed = new List<string>();
		PlayUntil(() => {
			string at = player.lapsCompleted + " " + player.currentWaypoint.name;
			if (passed.LastOrDefault() != at)
				passed.Add(at);
			return player.state == RaceState.FINISHED;
		});
		// Six checkpoints a lap over two laps give 13 entries, from "0 Checkpoint1" to "1
		// Checkpoint6", then "2 Checkpoint1" once the second lap wraps the tracker back.
		Assert.Equal(Enumerable.Range(0, 13).Select(i => i / 6 + " Checkpoint" + (i % 6 + 1)), passed);
		Assert.False(player.WrongWay);
		Assert.False(race.WrongWay.gameObject.activeSelf);
	}

	[Fact]
	public void HudShowsTimeLapPositionSpeedAndTimeLeft ()
	{
		RaceManager race = Race(laps: 2);
		Scenes.Play(0.1f);
		Controller(race).maxspeed = 90;
		Scenes.Play(11.5f);
		// Racing began about 9 s in, so at 11.6 s the clock reads two seconds, in the
		// minutes:seconds:milliseconds form.
		Assert.StartsWith("00:02:", race.TimeLbl.text);
		Assert.Equal(race.FormatTime(race.raceTime), race.TimeLbl.text);
		Assert.Equal("Lap : 0/2", race.LapsLbl.text);
		Assert.Equal("Pos : 3/3", race.PosLbl.text);
		// With a top speed of 90 the label reads 90Km/H and the bar is half full.
		Assert.Equal("90Km/H", race.MphLbl.text);
		Assert.Equal(0.5f, race.mphVal.fillAmount, 3);
		Assert.False(race.TimeLeft.enabled);

		race = Race("TimeAttack", targetTime: 60);
		Scenes.Play(11.5f);
		Assert.True(race.TimeLeft.enabled);
		// 60 s minus about 2.x s of racing leaves 00:57. TimeAttack shows 1/1 even though 2
		// opponents were saved.
		Assert.StartsWith("00:57:", race.TimeLeft.text);
		Assert.Equal("Pos : 1/1", race.PosLbl.text);
	}

	[Fact]
	public void RaceEndsByModeAndShowsResults ()
	{
		// Alone in Normal mode, the player's finish is a win that unlocks the next level.
		RaceManager race = Race(opponents: 0);
		PlayUntil(() => race.state == RaceState.FINISHED);
		Assert.Equal("RACE COMPLETED, YOU HAVE UNLOCKED NEW LEVEL", race.MassagesText.text);
		Assert.False(race.RaceUI.activeSelf);
		Scenes.Play(2.8f);
		Assert.False(race.EndRacePanel.activeSelf);
		Scenes.Play(0.4f);
		// The results panel opens between 2.8 and 3.2 s after the finish.
		Assert.True(race.EndRacePanel.activeSelf);
		Assert.Equal("Position : 1/1", race.EndPosition.text);
		Assert.Equal("Race Time : " + race.TimeLbl.text, race.EndTime.text);
		Assert.Equal("Target Time : 60", race.EndtargetTime.text);
		Assert.Equal("Race Rewards : 250", race.CoinsEarn.text);
		int bonus = int.Parse(race.CoinsBonus.text.Split(": ")[1]);
		Assert.InRange(bonus, 50, 99);
		// The total is the 250 rewards plus a bonus between 50 and 99.
		Assert.Equal("Total  : " + (250 + bonus), race.TotalCoins.text);
		Assert.Equal("unlocked", PlayerPrefs.GetString("Stage1_Level2"));
		// The results are worked out once: the bonus stays as first shown.
		string shown = race.CoinsBonus.text;
		Scenes.Play(1);
		Assert.Equal(shown, race.CoinsBonus.text);

		// Finishing behind an opponent is a loss, with the fixed rewards and no unlock.
		race = Race(opponents: 2);
		Scenes.Play(0.1f);
		// A top speed of 60 keeps the player behind both opponents, which gives the losing rewards
		// of 50 and a bonus from 5 to 34.
		Controller(race).maxspeed = 60;
		PlayUntil(() => race.state == RaceState.FINISHED);
		Scenes.Play(3.2f);
		Assert.Equal(("YOU NEED TO 1ST POSITION TO OPEN NEXT LEVEL!!!", "YOU LOSE!!!"), (race.MassagesText.text, race.Winlose.text));
		Assert.Equal("Race Rewards : 50", race.CoinsEarn.text);
		Assert.InRange(int.Parse(race.CoinsBonus.text.Split(": ")[1]), 5, 34);
		Assert.False(PlayerPrefs.HasKey("Stage1_Level2"));

		race = Race("TimeAttack", targetTime: 2);
		// A 2 s target with racing from about 9 s ends the race between 11 and 11.2 s.
		Scenes.Play(11);
		Assert.Equal(RaceState.RACING, race.state);
		Scenes.Play(0.2f);
		Assert.Equal(RaceState.FINISHED, race.state);
		Assert.Equal("TIME ELAPSTED!!!", race.MassagesText.text);

		// KnockOut ends on an opponent's finish.
		race = Race("KnockOut", opponents: 2);
		Scenes.Play(0.1f);
		Controller(race).maxspeed = 60;
		PlayUntil(() => race.state == RaceState.FINISHED);
		Assert.Equal("AI", race.winner);
		// The race ends when an opponent finishes: its CarTracker sets winner to "AI", and the
		// player's tracker is still RACING.
		Assert.Equal(RaceState.RACING, race.CurrentPlayer.GetComponent<CarTracker>().state);
		Assert.False(race.RaceUI.activeSelf);
	}

	[Fact]
	public void PauseMenuFreezesResumesRestartsLeavesAndResetsTheCar ()
	{
		RaceManager race = Race();
		Scenes.Play(10);
		Scenes.Click("Pause");
		float time = race.raceTime;
		Scenes.Play(1);
		Assert.True(race.PausePanel.activeSelf);
		// While paused, the race clock stands still.
		Assert.Equal(time, race.raceTime);
		Scenes.Click("Resume");
		Scenes.Play(1);
		Assert.False(race.PausePanel.activeSelf);
		Assert.InRange(race.raceTime, time + 0.9f, time + 1.1f);

		// The car faces the way it was heading, not down at the checkpoint below it.
		Transform car = race.CurrentPlayer.transform, checkpoint = race.CurrentPlayer.GetComponent<CarTracker>().currentWaypoint.transform;
		Vector3 heading = (checkpoint.position - car.position).normalized;
		Scenes.Click("ResetCar");
		// The car is put 0.5 above its current checkpoint with its velocity cleared.
		Assert.Equal(checkpoint.position + new Vector3(0, 0.5f, 0), car.position);
		Assert.Equal(Vector3.zero, race.CurrentPlayer.GetComponent<Rigidbody>().velocity);
		Assert.Equal(1, Vector3.Dot(car.forward, heading), 3);

		Scenes.Click("Pause");
		Scenes.Click("RestartGame");
		Assert.NotSame(race, RaceManager.instance);
		// A restart builds a new RaceManager in level 1 and leaves time at normal speed.
		Assert.Equal((1, 1f), (Application.loadedLevel, Time.timeScale));
		Scenes.Click("Pause");
		Scenes.Click("MainMenu");
		// Going to the main menu loads level 0 at normal speed.
		Assert.Equal((0, 1f), (Application.loadedLevel, Time.timeScale));
		Assert.NotNull(GameObject.Find("CarSelection"));
	}

	[Fact]
	public void CamerasFollowThePlayerAndPropsSpin ()
	{
		RaceManager race = Race();
		Scenes.Play(12);
		Transform car = race.CurrentPlayer.transform, follow = GameObject.Find("Main Camera").transform, pos = GameObject.Find("PosCamera").transform;
		Vector3 back = car.position - follow.position;
		// The chase camera keeps 10 units behind the car on the ground plane and 5 above it,
		// looking at the car.
		Assert.Equal(10, new Vector3(back.x, 0, back.z).magnitude, 2);
		Assert.Equal(5, back.y * -1, 1);
		Assert.Equal(1, Vector3.Dot(follow.forward, back.normalized), 3);

		Vector3 toCar = car.position - pos.position;
		// PosCamera stays level and turns about its vertical axis to face the car.
		Assert.Equal(0, pos.forward.y, 3);
		Assert.Equal(1, Vector3.Dot(pos.forward, new Vector3(toCar.x, 0, toCar.z).normalized), 3);

		Transform windmill = GameObject.Find("Windmill").transform;
		float yaw = windmill.eulerAngles.y;
		Scenes.Play(1);
		// The windmill turns 45 degrees a second.
		Assert.Equal(45, Mathf.DeltaAngle(yaw, windmill.eulerAngles.y), 1);

		// A camera whose Start runs before RaceManager's still gets the player's car.
		Host.AddScene("CameraFirst", () => { new GameObject("Chase Camera").AddComponent<USP_SmoothFollow>(); Scenes.Race(); });
		Application.LoadLevel("CameraFirst");
		Scenes.Play(0.1f);
		Assert.Same(RaceManager.instance.CurrentPlayer.transform, GameObject.Find("Chase Camera").GetComponent<USP_SmoothFollow>().target);
	}

	[Fact]
	public void TrackerWrapsTheLapAndRanksByLapsThenCheckpointsThenDistance ()
	{
		Race(laps: 2);
		Scenes.Play(0.1f);
		CarTracker[] cars = Object.FindObjectsOfType<CarTracker>();
		CarTracker a = cars[0], b = cars[1], c = cars[2];
		Func<int, Checkpoint> checkpoint = n => GameObject.Find("Checkpoint" + n).GetComponent<Checkpoint>();
		// Only a is set to RACING; the trackers have not started racing 0.1 s into the scene. It
		// is moved onto each checkpoint in turn, one frame apiece.
		a.state = RaceState.RACING;
		for (int n = 1; n <= 6; n++)
		{
			a.transform.position = checkpoint(n).transform.position;
			Scenes.Play(1 / 30f);
		}
		// After Checkpoint6 the lap wraps to Checkpoint1 with 1 lap counted, and a is not finished
		// because the race has 2 laps.
		Assert.Equal((1, "Checkpoint1", RaceState.RACING), (a.lapsCompleted, a.currentWaypoint.name, a.state));

		b.currentWaypoint = c.currentWaypoint = checkpoint(4);
		b.transform.position = checkpoint(2).transform.position;
		c.transform.position = checkpoint(3).transform.position;
		List<CarTracker> order = new List<CarTracker> { c, b, a };
		order.Sort();
		// a leads on laps. b and c both head for Checkpoint4, and c, standing on Checkpoint3, is
		// nearer to it than b on Checkpoint2.
		Assert.Equal(new[] { a, c, b }, order);
		b.currentWaypoint = checkpoint(5);
		order.Sort();
		// Heading for Checkpoint5, b has passed one more checkpoint than c, so it moves ahead
		// whatever the distance.
		Assert.Equal(new[] { a, b, c }, order);
		Assert.Equal(0, c.CompareTo(c));
	}

	[Fact]
	public void ModeNamesMapExactlyAndAnUnknownOneKeepsTheInspectorMode ()
	{
		foreach (RaceManager.GameMode mode in Enum.GetValues<RaceManager.GameMode>())
			Assert.Equal(mode, Race(mode.ToString()).mode);
		// The unknown name "Sprint" stays saved from the call above, and the mode set in the
		// inspector is kept.
		Race("Sprint");
		Assert.Equal(RaceManager.GameMode.KnockOut, Inspector(r => r.mode = RaceManager.GameMode.KnockOut).mode);
	}

	[Fact]
	public void FormatTimeGivesMinutesSecondsAndMilliseconds ()
	{
		RaceManager race = Race();
		// 75.25 s is 1 minute, 15 seconds and 250 ms; 600.5 s is 10 minutes and 500 ms.
		Assert.Equal("01:15:250", race.FormatTime(75.25f));
		Assert.Equal("00:00:000", race.FormatTime(0));
		Assert.Equal("10:00:500", race.FormatTime(600.5f));
	}
}
