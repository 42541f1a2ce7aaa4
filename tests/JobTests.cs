// One test a job of the game, each from the job's start in the example.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class JobTests
{
	[Fact]
	public void Job01_Launch_LogsTheLaunchStartsTheStoreAndAdsAndOpensTheMenu()
	{
		Play.Start("Enter");
		Play.Run("wait 0.5");
		Assert.Equal("1.1.2", GoogleAnalyticsV3.instance.bundleVersion);
		Assert.Equal(new[] { "event Main actions/Game launch//1", "screen Game screen" }, GoogleAnalyticsV3.instance.hits);
		Assert.True(SoomlaObject.soomlaInitialised && SoomlaObject.profileInitialised);
		Assert.NotNull(Object.FindObjectOfType<AdMobObject>());
		Assert.NotNull(Object.FindObjectOfType<ChartboostObject>());
		Assert.Equal("Menu", Host.scene);
	}

	[Fact]
	public void Job02_LevelSelect_ButtonsShowTheirStateAndOnlyOpenLevelsStart()
	{
		Play.Start("Enter");
		PlayerPrefs.SetInt("level_101_stars", 2);
		PlayerPrefs.SetString("level_102_locked", "false");
		PlayerPrefs.SetFloat("EndlessLevel_1", 75.5f);
		Play.Run("wait 0.5");
		Assert.Equal("1", Play.Child("Level1_01", "lvlIndex").GetComponent<UnityEngine.UI.Text>().text);
		Transform stars = GameObject.Find("Level1_01").transform.Find("Stars");
		Assert.Equal(new[] { true, true, false, false, false, true }, Enumerable.Range(0, 6).Select(i => stars.GetChild(i).gameObject.activeSelf));
		Assert.False(Play.Child("Level1_02", "Locker").activeSelf);
		Assert.True(Play.Child("Endless1_03", "Locker").activeSelf);
		Assert.Equal("0:01:15", Play.Child("Endless1_03", "Time").GetComponent<UnityEngine.UI.Text>().text);
		Play.Run("click Level1_03", "wait 0.1");
		Assert.Equal("Menu", Host.scene);
		Play.Run("click Level1_02", "wait 0.1");
		Assert.Equal("GameOnLevel", Host.scene);
		Assert.Equal(102, GameOnLevel.curLevel.index);
	}

	[Fact]
	public void Job03_Purchases_AreCancelledUnpaidAndOnlyAGivenBalanceUnlocksItsGalaxy()
	{
		Play.Start("Enter");
		Play.Run("wait 0.5", "click btnBuyGalaxy2");
		Assert.False(Play.Shown("grp_Soomla_Bgr"));
		Assert.Equal(0, StoreInventory.GetItemBalance("galaxy_2VG"));
		Assert.True(Play.Child("Level2_01", "Locker").activeSelf);
		StoreInventory.GiveItem("galaxy_2VG", 1);
		Assert.False(Play.Child("Level2_01", "Locker").activeSelf);
		Assert.True(Play.Child("Level3_01", "Locker").activeSelf);

		Play.Start("Enter");
		SoomlaStore.Initialize(new SoomlaStoreAssets());
		StoreInventory.GiveItem("no_adsVG", 1);
		Play.Run("wait 0.5");
		Assert.Null(Object.FindObjectOfType<AdMobObject>());
		Assert.Null(Object.FindObjectOfType<ChartboostObject>());
	}

	[Fact]
	public void Job04_ShareForGalaxy3_FailsWithoutAnAccountAndTheStoryGivesTheGalaxy()
	{
		Play.Start("Enter");
		Play.Run("wait 0.5", "click btnShareFacebook");
		Assert.True(Play.Shown("pnlError"));
		Assert.True(Play.Child("Level3_01", "Locker").activeSelf);
		SoomlaProfile.accounts[Provider.FACEBOOK] = new UserProfile(Provider.FACEBOOK);
		Play.Run("click btnCloseError", "click btnShareFacebook");
		Assert.False(Play.Shown("pnlError") || Play.Shown("grp_Soomla_Bgr"));
		Assert.Equal(1, StoreInventory.GetItemBalance("galaxy_3VG"));
		Assert.False(Play.Child("Level3_01", "Locker").activeSelf);
		Assert.False(Object.FindObjectOfType<VulcanoMenu>().uploadImage);
	}

	[Fact]
	public void Job05_Ads_FailedLoadsAreRetriedAndADisplayHidesTheCanvasAndPausesAudio()
	{
		var log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try
		{
			Play.Start("Enter");
			Play.Run("wait 1");
			Assert.Contains("AdMob: interstitial requested", log.ToString());
			int Failures() => log.ToString().Split("didFailToLoadInterstitial").Length - 1;
			Assert.Equal(1, Failures());
			Play.Run("wait 20");
			Assert.Equal(2, Failures());
		}
		finally
		{
			Console.SetOut(stdout);
		}
		var ads = Object.FindObjectOfType<ChartboostObject>();
		void Raise(string handler) => typeof(ChartboostObject).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ads, new object[] { CBLocation.Default });
		Raise("shouldDisplayInterstitial");
		Raise("didDisplayInterstitial");
		Assert.False(Play.Shown("Canvas"));
		Assert.True(AudioListener.pause);
		Raise("didDismissInterstitial");
		Assert.True(Play.Shown("Canvas"));
		Assert.False(AudioListener.pause);
	}

	[Fact]
	public void Job06_LevelStart_BuildsThePlanetHudAndMusicOfTheChosenLevel()
	{
		Play.Start("Enter", firstStart: true);
		PlayerPrefs.SetString("Sound", "False");
		GameOnLevel.curLevel = new LevelScores(201, false, 0, 0);
		Play.Run("load GameOnLevel", "wait 0.1");
		GameOnLevel level = GameOnLevel.instance;
		Assert.Equal(level.planet.transform, level.vulcano.transform.parent);
		Assert.Equal(level.planet.transform.Find("VulcanoPos").position, level.vulcano.transform.position);
		Assert.Equal(LevelType.time, level.EGTemplate.type);
		Assert.Equal("2-1", Play.Text("txtLevelValue"));
		Assert.Equal("Galaxy_2_Bgr", GameObject.FindWithTag("Background").GetComponent<SpriteRenderer>().sprite.name);
		AudioSource music = Object.FindObjectOfType<AudioMgr>().bgrMusic;
		Assert.True(music.isPlaying && music.clip.name == "music_g_2");
		Assert.False(Play.Child("Canvas", "pnlPause").transform.GetChild(0).Find("tgl_Sound").GetComponent<UnityEngine.UI.Toggle>().isOn);
		Assert.False(level.asteroidsAimingGizmo.activeSelf || level.earthQuakeAimGizmo.activeSelf || level.medKitGizmo.activeSelf);
		Play.Run("wait 1.1");
		Assert.True(Play.Shown("Tutorial_1(Clone)") && level.gamePaused);
	}

	[Fact]
	public void Job07_EnemyWaves_ComeOnFreePointsOfTheirTypeAndPollute()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 2");
		Assert.Empty(Play.All<Enemy>());
		Play.Run("wait 20");
		var enemies = Play.All<Enemy>().ToList();
		Assert.Equal(5, enemies.Count);
		Assert.All(enemies, e => Assert.True(e.type == EnemyType.flying || e.type == e.planetPoint.GetComponent<PlanetPoint>().pointType));
		Assert.Equal(5, enemies.Select(e => e.planetPoint).Distinct().Count());
		Assert.All(enemies, e => Assert.Equal(e.planetPoint.position, e.transform.position));
		Assert.True(level.polution > 1);
		Assert.Equal(1f, Object.FindObjectOfType<EnemiesSlider>().value);
		Play.Run("wait 10");
		Material water = level.planet.transform.Find("Water").GetChild(0).GetComponent<SpriteRenderer>().sharedMaterial;
		Assert.Equal(Mathf.Min(Planet.GetPolutionSmoothedValue(Mathf.Floor(level.polution / 10) / 10), 1), water.floats["_Mix"]);
	}

	[Fact]
	public void Job08_AimAndShoot_TheShotFlysAsPreviewedAndDestroysTheEnemyItHits()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Enemy target = null;
		for (int i = 0; i < 30 && target == null; i++)
		{
			Play.Run("wait 1");
			target = Play.All<Enemy>().FirstOrDefault(e => Mathf.Abs(e.transform.position.x) < 1.3f && e.transform.position.y > 0);
		}
		Vector3[] preview = level.GetComponent<LineRenderer>().positions;
		float Miss() => preview.Min(p => (p - target.transform.position).magnitude);
		Play.Run("touch 640 300");
		Assert.Equal(Vulcano.VulcanoState.aim, level.vulcano.state);
		for (int x = 480; x <= 800 && Miss() > 0.3f; x += 8)
			Play.Run($"move {x} 300", "wait 0.3");
		Play.Run("release");
		Assert.True(Miss() < 0.7f);
		var shot = Object.FindObjectOfType<WPrefab_FireBall>();
		for (int i = 0; i < 300 && shot != null; i++)
		{
			Assert.True(preview.Min(p => (p - shot.transform.position).magnitude) < 0.001f);
			Play.Run("wait 0.03");
		}
		Assert.True(shot == null);
		Assert.True(target.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Destroyed"));
		Play.Run("wait 2.5");
		Assert.True(target == null);
		Assert.Null(target.planetPoint);
	}
}
