/*
 * Tests of the main menu scene, run through the Scenes and Host helpers: each one resets the game
 * with Scenes.Setup, writes what the player has saved into PlayerPrefs, loads MainMenu, and lets
 * it run a few frames. Then it checks the labels and buttons of GUIManager and CarSelection, and
 * what the menu saved back. The saved values must be written between Setup and the load, which is
 * the slot Menu's saved callback fills. Buttons are pressed either by name with Scenes.Click or by
 * calling the handler directly.
 */
using System;
using UnityEngine;
using Xunit;
using mivilix;
using Object = UnityEngine.Object;

public class MenuTests
{
	// The main menu as it opens, with what the player already has saved.
	static CarSelection Menu (Action saved = null)
	{
		// Setup comes before saved so the values it writes are not reset, and both come before
		// LoadLevel. FindObjectsOfType(...)[0] throws IndexOutOfRangeException if the scene made
		// no CarSelection.
		Scenes.Setup();
		saved?.Invoke();
		Application.LoadLevel("MainMenu");
		Scenes.Play(0.1f);
		return Object.FindObjectsOfType<CarSelection>()[0];
	}

	[Fact]
	public void MainMenuShowsBalancesAndLevelAndRunsItsButtons ()
	{
		Menu(() => {
			PlayerPrefs.SetInt("totalCoins", 120);
			PlayerPrefs.SetInt("totalCash", 3400);
			PlayerPrefs.SetInt("TotalExp", 2000);
			PlayerPrefs.SetInt("_QualityLevel", 2);
		});
		GUIManager gui = GUIManager.instance;
		// Balances show as plain numbers. The level for 2000 experience is 2, the same band as
		// 1501 in the last test.
		Assert.Equal(("120", "3400", "Lvl :2"), (gui.lblCoins.text, gui.labelCash.text, gui.labelLvl.text));
		// The saved _QualityLevel reaches QualitySettings.SetQualityLevel, which records the index
		// in Host.quality.
		Assert.Equal(2, Host.quality);
		gui._SetFalse(gui.MainPanel);
		Assert.False(gui.MainPanel.activeSelf);
		gui._SetTrue(gui.MainPanel);
		Assert.True(gui.MainPanel.activeSelf);
		// The panel was just made active, so toggling it turns it off.
		gui._ToggleObject(gui.MainPanel);
		Assert.False(gui.MainPanel.activeSelf);
		gui._OpenURL("https://example.com/more-games");
		Assert.Equal("https://example.com/more-games", Host.url);
		gui._Exit();
		Assert.True(Host.quit);

		// The mode is chosen before the load, and the race scene, level index 1, is expected to
		// start in TimeAttack.
		gui.SelectMode("TimeAttack");
		gui._LoadLevel("Race");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(RaceManager.GameMode.TimeAttack, RaceManager.instance.mode);
	}

	[Fact]
	public void AdsShowUnlessRemovedAndQuitShowsAnAdOrQuits ()
	{
		Menu();
		GameObject ads = GameObject.Find("GoogleMobileAds");
		// With no removeAds key saved, opening the menu requests exactly one banner.
		Assert.Equal(1, ads.GetComponent<GoogleMobileAdsDemoScript>().bannersRequested);
		GUIManager.instance.QuitGame();
		Assert.Equal(1, ads.GetComponent<UnityAdsExit>().rewardedAdsShown);
		// While ads are on, QuitGame shows a rewarded ad instead of quitting.
		Assert.False(Host.quit);
		Application.LoadLevel("Race");
		Assert.NotNull(GameObject.Find("AdmobBanner"));

		// With removeAds set to 1, the ad object is never created and QuitGame quits straight
		// away.
		Menu(() => PlayerPrefs.SetInt("removeAds", 1));
		Assert.Null(GameObject.Find("GoogleMobileAds"));
		GUIManager.instance.QuitGame();
		Assert.True(Host.quit);
	}

	[Fact]
	public void BrowsingWrapsRoundAndShowsOneCarWithItsPricesAndLock ()
	{
		CarSelection selection = Menu(() => PlayerPrefs.SetInt("TitanUnlocked", 1));
		Assert.Null(GameObject.Find("Car_11"));
		Assert.Equal(("Falcon", "CURRENT"), (selection.vehicleName.text, selection.LabelText.text));
		float bar = selection.speed.fillAmount;

		Scenes.Click("nextButton");
		// Viper is locked and costs 5000 cash, formatted with N0 in the current culture (5,000 in
		// en-US), or 200 coins. Only the cash-buy button shows.
		Assert.Equal(("Viper", "BUY", 5000.ToString("N0"), "200", true), (selection.vehicleName.text, selection.LabelText.text, selection.cashPrice.text, selection.coinsPrice.text, selection.lockedIcon.enabled));
		Assert.Equal((true, false, false), (selection.buyByCash.gameObject.activeSelf, selection.selectButton.gameObject.activeSelf, selection.raceButton.gameObject.activeSelf));
		Assert.Null(GameObject.Find("Car_1(Clone)"));
		Assert.NotNull(GameObject.Find("Car_2(Clone)"));
		Scenes.Play(0.5f);
		// After half a second the speed bar has moved down toward Viper's value: at least 0.75,
		// and at least 0.01 below Falcon's.
		Assert.InRange(selection.speed.fillAmount, 0.75f, bar - 0.01f);

		Scenes.Click("nextButton");
		// Titan is owned through TitanUnlocked, so it shows no price and no lock.
		Assert.Equal(("Titan", "OWNED", "", false), (selection.vehicleName.text, selection.LabelText.text, selection.cashPrice.text, selection.lockedIcon.enabled));
		Scenes.Click("nextButton");
		// Browsing wraps round: the three cars run Falcon, Viper, Titan, then Falcon again, and
		// back from Falcon to Titan.
		Assert.Equal("Falcon", selection.vehicleName.text);
		Scenes.Click("prevButton");
		Assert.Equal("Titan", selection.vehicleName.text);
		// Each step removes the clone of the car shown before it.
		Assert.Null(GameObject.Find("Car_1(Clone)"));
	}

	[Fact]
	public void BuyingAsksToConfirmWhenAffordableAndSendsToTheShopWhenNot ()
	{
		// 6000 cash covers Viper's 5000, but 100 coins fall short of its 200.
		CarSelection selection = Menu(() => {
			PlayerPrefs.SetInt("totalCash", 6000);
			PlayerPrefs.SetInt("totalCoins", 100);
		});
		Scenes.Click("nextButton");

		// Refused: the shop message, no Accept, and balance and lock as they were.
		Scenes.Click("buyByCoins");
		Assert.True(selection.promptPanel.activeSelf);
		Assert.Equal("You do not have enough Coins, You want to Shop now?", selection.promptText.text);
		Assert.False(selection.Accept.gameObject.activeSelf);
		selection.ClosePromptPanel();
		Assert.False(selection.promptPanel.activeSelf);
		Assert.Equal((100, 0, "BUY"), (PlayerPrefs.GetInt("totalCoins"), PlayerPrefs.GetInt("ViperUnlocked"), selection.LabelText.text));

		Scenes.Click("buyByCash");
		Assert.Equal("Are You Sure to buy this Car, using Your Cash for : 5000", selection.promptText.text);
		Scenes.Click("Accept");
		// 6000 minus 5000 leaves 1000, Viper is unlocked, and the prompt closes.
		Assert.Equal((1000, 1, false), (PlayerPrefs.GetInt("totalCash"), PlayerPrefs.GetInt("ViperUnlocked"), selection.promptPanel.activeSelf));
		// The menu's cash label follows the new balance straight away.
		Assert.Equal("1000", GUIManager.instance.labelCash.text);
	}

	[Fact]
	public void ChoosingACarSavesItForTheRace ()
	{
		CarSelection selection = Menu(() => PlayerPrefs.SetInt("ViperUnlocked", 1));
		Scenes.Click("nextButton");
		// The race button stays hidden until the car shown has been selected.
		Assert.False(selection.raceButton.gameObject.activeSelf);
		Scenes.Click("selectButton");
		// The second car is saved both as index 1 and by its prefab name Car_2.
		Assert.Equal((1, "Car_2", "CURRENT", true), (PlayerPrefs.GetInt("CurrentCar"), PlayerPrefs.GetString("CarSelected"), selection.LabelText.text, selection.raceButton.gameObject.activeSelf));
		selection.Play();
		Assert.Equal("Car_2", PlayerPrefs.GetString("PlayerVehicle"));

		// The race then spawns a clone of the saved car as the player.
		Scenes.Click("raceButton");
		Scenes.Play(0.1f);
		Assert.Equal("Car_2(Clone)", RaceManager.instance.CurrentPlayer.name);
	}

	[Fact]
	public void ShownCarTurnsByItselfStopsWhenPressedAndFollowsADrag ()
	{
		Menu();
		Transform car = GameObject.Find("Car_1(Clone)").transform;
		float yaw = car.eulerAngles.y;
		Scenes.Play(1);
		// Left alone, the shown car turns about 5 degrees a second.
		Assert.Equal(5, Mathf.DeltaAngle(yaw, car.eulerAngles.y), 1);

		Host.Press("Fire1", true, new Vector3(Screen.width / 2, Screen.height / 2, 0));
		Scenes.Play(1 / 30f);
		yaw = car.eulerAngles.y;
		Host.Drag(new Vector2(30, 0));
		Scenes.Play(1 / 30f);
		// A 30 pixel drag to the right turns the car 30 degrees the other way, one degree per
		// pixel.
		Assert.Equal(-30, Mathf.DeltaAngle(yaw, car.eulerAngles.y), 1);

		// Released on the right half, it turns the other way.
		Host.Press("Fire1", false, new Vector3(Screen.width * 0.8f, Screen.height / 2, 0));
		Scenes.Play(1 / 30f);
		yaw = car.eulerAngles.y;
		Scenes.Play(1);
		Assert.Equal(-5, Mathf.DeltaAngle(yaw, car.eulerAngles.y), 1);
	}

	[Fact]
	public void LobbyCancelHidesThePrompt ()
	{
		Menu();
		Scenes.Click("CancelBt");
		Assert.False(RTM_Menu.instance.PromptPanel.activeSelf);
	}

	[Fact]
	public void LevelFollowsExperienceBandsAndKeepsItBetween1000And1500 ()
	{
		// Each case is experience, the level saved before, and the level expected. Below 1000 the
		// level is 1. From 1000 to 1500 the saved 3 is kept. From 1501 the bands give 2 at 1501, 3
		// at 2251, 4 from 3501 up to 4700, and 5 at 4701.
		foreach (var (experience, before, level) in new[] { (999, 0, 1), (1000, 3, 3), (1500, 3, 3), (1501, 0, 2), (2251, 0, 3), (3501, 0, 4), (4700, 0, 4), (4701, 0, 5) })
		{
			Menu(() => {
				PlayerPrefs.SetInt("TotalExp", experience);
				PlayerPrefs.SetInt("totalLevel", before);
			});
			Assert.Equal(level, PlayerPrefs.GetInt("totalLevel"));
		}
	}
}
