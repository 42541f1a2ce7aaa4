// One test for each thing a player does, each begun as the example begins it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The tests share static state (Host, PlayerPrefs, the game's static fields), which is why Play.cs
/// turns off parallel runs. Each test starts with Play.Start, and the tests that change Console.Out
/// or the current culture set them back in a finally block.
/// </summary>
public class PlayTests
{
	[Fact]
	public void Launch_LogsTheLaunchStartsTheStoreAndAdsAndOpensTheMenu()
	{
		Play.Start("Enter");
		// Half a second of play runs before the checks. The hits are compared as the whole list in
		// order, so any extra analytics hit sent at launch fails the test.
		Play.Run("wait 0.5");
		Assert.Equal("1.1.2", GoogleAnalyticsV3.instance.bundleVersion);
		Assert.Equal(new[] { "event Main actions/Game launch//1", "screen Game screen" }, GoogleAnalyticsV3.instance.hits);
		Assert.True(SoomlaObject.soomlaInitialised && SoomlaObject.profileInitialised);
		Assert.NotNull(Object.FindObjectOfType<AdMobObject>());
		Assert.NotNull(Object.FindObjectOfType<ChartboostObject>());
		Assert.Equal("Menu", Host.scene);
	}

	[Fact]
	public void LevelSelect_ButtonsShowTheirStateAndOnlyOpenLevelsStart()
	{
		Play.Start("Enter");
		// The save data is written after the scene loads but before the first wait. The checks
		// below expect level 101 with 2 stars, level 102 unlocked and endless 1 with 75.5 seconds.
		PlayerPrefs.SetInt("level_101_stars", 2);
		PlayerPrefs.SetString("level_102_locked", "false");
		PlayerPrefs.SetFloat("EndlessLevel_1", 75.5f);
		Play.Run("wait 0.5");
		Assert.Equal("1", Play.Child("Level1_01", "lvlIndex").GetComponent<UnityEngine.UI.Text>().text);
		Transform stars = GameObject.Find("Level1_01").transform.Find("Stars");
		// Six star children are read in order; with 2 stars the first two are expected on and the
		// sixth is also expected on.
		Assert.Equal(new[] { true, true, false, false, false, true }, Enumerable.Range(0, 6).Select(i => stars.GetChild(i).gameObject.activeSelf));
		Assert.False(Play.Child("Level1_02", "Locker").activeSelf);
		Assert.True(Play.Child("Endless1_03", "Locker").activeSelf);
		// 75.5 seconds must read 0:01:15: one minute and fifteen whole seconds, with the half
		// second dropped.
		Assert.Equal("0:01:15", Play.Child("Endless1_03", "Time").GetComponent<UnityEngine.UI.Text>().text);
		// The endless button still shows its Locker, so clicking it must leave the scene at Menu.
		Play.Run("click Endless1_03", "wait 0.1");
		Assert.Equal("Menu", Host.scene);
		// onClick is invoked directly, not through a click command, so the loading screen's font
		// can be checked before the next wait loads level 102.
		GameObject.Find("Level1_02").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.NotNull(GameObject.Find("LoadingScreen").GetComponent<UnityEngine.UI.Text>().font);
		Play.Run("wait 0.1");
		Assert.Equal("GameOnLevel", Host.scene);
		Assert.Equal(102, GameOnLevel.curLevel.index);
	}

	[Fact]
	public void Purchases_AreCancelledUnpaidAndOnlyAGivenBalanceUnlocksItsGalaxy()
	{
		Play.Start("Enter");
		// The buy is clicked with no payment made, so the purchase must end without the Soomla
		// background staying up and with a balance of 0.
		Play.Run("wait 0.5", "click btnBuyGalaxy2");
		Assert.False(Play.Shown("grp_Soomla_Bgr"));
		Assert.Equal(0, StoreInventory.GetItemBalance("galaxy_2VG"));
		Assert.True(Play.Child("Level2_01", "Locker").activeSelf);
		// Giving the item straight to the inventory must unlock Level2_01 with no frame run in
		// between. Only galaxy 2 opens, so Level3_01 stays locked.
		StoreInventory.GiveItem("galaxy_2VG", 1);
		Assert.False(Play.Child("Level2_01", "Locker").activeSelf);
		Assert.True(Play.Child("Level3_01", "Locker").activeSelf);

		// A second Play.Start resets everything. The store is initialised by hand so that no_ads
		// can be given before the first wait, after which neither ad object may exist.
		Play.Start("Enter");
		SoomlaStore.Initialize(new SoomlaStoreAssets());
		StoreInventory.GiveItem("no_adsVG", 1);
		Play.Run("wait 0.5");
		Assert.Null(Object.FindObjectOfType<AdMobObject>());
		Assert.Null(Object.FindObjectOfType<ChartboostObject>());
	}

	[Fact]
	public void ShareForGalaxy3_FailsWithoutAnAccountAndTheStoryGivesTheGalaxy()
	{
		Play.Start("Enter");
		// With no Facebook account the share must show pnlError and leave galaxy 3 locked.
		Play.Run("wait 0.5", "click btnShareFacebook");
		Assert.True(Play.Shown("pnlError"));
		Assert.True(Play.Child("Level3_01", "Locker").activeSelf);
		// Once an account is in SoomlaProfile.accounts, the second share must give exactly one
		// galaxy_3VG, unlock Level3_01 and leave uploadImage false.
		SoomlaProfile.accounts[Provider.FACEBOOK] = new UserProfile(Provider.FACEBOOK);
		Play.Run("click btnCloseError", "click btnShareFacebook");
		Assert.False(Play.Shown("pnlError") || Play.Shown("grp_Soomla_Bgr"));
		Assert.Equal(1, StoreInventory.GetItemBalance("galaxy_3VG"));
		Assert.False(Play.Child("Level3_01", "Locker").activeSelf);
		Assert.False(Object.FindObjectOfType<VulcanoMenu>().uploadImage);
	}

	[Fact]
	public void Ads_FailedLoadsAreRetriedAndADisplayHidesTheCanvasAndPausesAudio()
	{
		// Console output is captured so the ad log lines can be counted. The finally block
		// restores the old writer even when an assertion fails.
		var log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try
		{
			Play.Start("Enter");
			Play.Run("wait 1");
			Assert.Contains("AdMob: interstitial requested", log.ToString());
			// Splitting on the marker gives one piece more than there are matches; for example,
			// two failures give three pieces, so the function returns 2.
			int Failures() => log.ToString().Split("didFailToLoadInterstitial").Length - 1;
			Assert.Equal(1, Failures());
			// Twenty more seconds must bring exactly one retry, taking the count from 1 to 2.
			Play.Run("wait 20");
			Assert.Equal(2, Failures());
		}
		finally
		{
			Console.SetOut(stdout);
		}
		var ads = Object.FindObjectOfType<ChartboostObject>();
		// The Chartboost handlers are non-public instance methods, so they are called by
		// reflection, each with CBLocation.Default as its only argument.
		void Raise(string handler) => typeof(ChartboostObject).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ads, new object[] { CBLocation.Default });
		Raise("shouldDisplayInterstitial");
		Raise("didDisplayInterstitial");
		// While the interstitial is displayed the Canvas must be hidden and audio paused;
		// dismissing it must restore both.
		Assert.False(Play.Shown("Canvas"));
		Assert.True(AudioListener.pause);
		Raise("didDismissInterstitial");
		Assert.True(Play.Shown("Canvas"));
		Assert.False(AudioListener.pause);
	}

	[Fact]
	public void LevelStart_BuildsThePlanetHudAndMusicOfTheChosenLevel()
	{
		// With firstStart, NotFirstStart is not set, so the first tutorial appears at the end of
		// this test. Sound is switched off in prefs before the level loads, so the pause panel's
		// sound toggle must read off.
		Play.Start("Enter", firstStart: true);
		PlayerPrefs.SetString("Sound", "False");
		// Level 201 must show as 2-1 and take galaxy 2's background and music.
		GameOnLevel.curLevel = new LevelScores(201, false, 0, 0);
		Play.Run("load GameOnLevel", "wait 0.1");
		GameOnLevel level = GameOnLevel.instance;
		// The volcano must be a child of the planet, placed exactly at the planet's VulcanoPos.
		Assert.Equal(level.planet.transform, level.vulcano.transform.parent);
		Assert.Equal(level.planet.transform.Find("VulcanoPos").position, level.vulcano.transform.position);
		Assert.Equal(LevelType.time, level.EGTemplate.type);
		Assert.Equal("2-1", Play.Text("txtLevelValue"));
		Assert.Equal("Galaxy_2_Bgr", GameObject.FindWithTag("Background").GetComponent<SpriteRenderer>().sprite.name);
		AudioSource music = Object.FindObjectOfType<AudioMgr>().bgrMusic;
		Assert.True(music.isPlaying && music.clip.name == "music_g_2");
		Assert.False(Play.Child("Canvas", "pnlPause").transform.GetChild(0).Find("tgl_Sound").GetComponent<UnityEngine.UI.Toggle>().isOn);
		// All three aiming gizmos must start inactive.
		Assert.False(level.asteroidsAimingGizmo.activeSelf || level.earthQuakeAimGizmo.activeSelf || level.medKitGizmo.activeSelf);
		Play.Run("wait 1.1");
		// 1.1 seconds in, the first tutorial must be open and the level paused.
		Assert.True(Play.Shown("Tutorial_1(Clone)") && level.gamePaused);
	}

	[Fact]
	public void EnemyWaves_ComeOnFreePointsOfTheirTypeAndPollute()
	{
		// Passing 101 makes Play.Start set GameOnLevel.curLevel before the scene loads.
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 2");
		Assert.Empty(Play.All<Enemy>());
		// None at 2 s; by 22 s there must be exactly five, each on its own planet point, standing
		// on it, and either flying or of that point's type.
		Play.Run("wait 20");
		var enemies = Play.All<Enemy>().ToList();
		Assert.Equal(5, enemies.Count);
		Assert.All(enemies, e => Assert.True(e.type == EnemyType.flying || e.type == e.planetPoint.GetComponent<PlanetPoint>().pointType));
		Assert.Equal(5, enemies.Select(e => e.planetPoint).Distinct().Count());
		Assert.All(enemies, e => Assert.Equal(e.planetPoint.position, e.transform.position));
		Assert.True(level.polution > 1);
		Assert.Equal(1f, Object.FindObjectOfType<EnemiesSlider>().value);
		Play.Run("wait 10");
		// After ten more seconds, the water's _Mix must equal the smoothed pollution taken down to
		// a tenth and capped at 1. For example, pollution 37 gives Floor(3.7) / 10 = 0.3, which is
		// passed to GetPolutionSmoothedValue.
		Material water = level.planet.transform.Find("Water").GetChild(0).GetComponent<SpriteRenderer>().sharedMaterial;
		Assert.Equal(Mathf.Min(Planet.GetPolutionSmoothedValue(Mathf.Floor(level.polution / 10) / 10), 1), water.floats["_Mix"]);
	}

	[Fact]
	public void AimAndShoot_TheShotFlysAsPreviewedAndDestroysTheEnemyItHits()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		// WaitFor runs the game in 0.5 s steps for up to 30 s until some enemy stands near the top
		// of the planet, with |x| < 1.3 and y > 0.
		Enemy target = Play.WaitFor<Enemy>(e => Mathf.Abs(e.transform.position.x) < 1.3f && e.transform.position.y > 0);
		Vector3[] preview = level.GetComponent<LineRenderer>().positions;
		// Miss gives the distance from the target's current position to the nearest point of the
		// preview array read above.
		float Miss() => preview.Min(p => (p - target.transform.position).magnitude);
		// A touch and release at 60,660 must not fire a shot; any fireball present then must be a
		// BonusCarier.
		Play.Run("touch 60 660", "release");
		Assert.DoesNotContain(Play.All<WPrefab_FireBall>(), s => s is not BonusCarier);
		Play.Run("touch 640 300");
		Assert.Equal(Vulcano.VulcanoState.aim, level.vulcano.state);
		// The aim is dragged right in 8-pixel steps from x 480 to 800, with 0.3 s after each step,
		// until the preview passes within 0.3 of the target. After the release a miss under 0.7 is
		// accepted.
		for (int x = 480; x <= 800 && Miss() > 0.3f; x += 8)
			Play.Run($"move {x} 300", "wait 0.3");
		Play.Run("release");
		Assert.True(Miss() < 0.7f);
		var shot = Play.All<WPrefab_FireBall>().Single(s => s is not BonusCarier);
		// The shot is followed for up to 300 steps of 0.03 s, 9 s in all. At every step it must
		// lie within 0.001 of a preview point, and by the end it must be gone.
		for (int i = 0; i < 300 && shot != null; i++)
		{
			Assert.True(preview.Min(p => (p - shot.transform.position).magnitude) < 0.001f);
			Play.Run("wait 0.03");
		}
		Assert.True(shot == null);
		Assert.True(target.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Destroyed"));
		// The hit enemy then has 2.5 s to be destroyed. target == null uses Unity's null for a
		// destroyed object, while its planetPoint field can still be read and must have been
		// cleared.
		Play.Run("wait 2.5");
		Assert.True(target == null);
		Assert.Null(target.planetPoint);
	}

	[Fact]
	public void Bonuses_ACarriedBonusShotIsCollectedAndArmsItsWeaponOnce()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Bonus bonus = Play.WaitFor<Bonus>();
		Weapon weapon = bonus.weapon;
		// A default-weapon shot is spawned at 1.15 times the bonus position, on the same ray from
		// the world origin but farther out.
		Object.Instantiate(level.defaultWeapon.actionPrefab, bonus.transform.position * 1.15f, Quaternion.identity);
		Play.Run("wait 1.5");
		Assert.True(bonus == null);
		// The tutorial is named from the weapon name minus its first seven characters, and it must
		// pause the level.
		Assert.True(Play.Shown("Tutorial_" + weapon.name.Substring(7) + "(Clone)") && level.gamePaused);
		// The commands close the tutorial, select the bonus toggle and touch to aim with the bonus
		// weapon.
		Play.Run("click btnCloseTutorial", "click tglBonus(Clone)", "touch 640 300");
		Assert.Equal(weapon, level.currentWeapon);
		GameObject gizmo = weapon.aimingType == AimingType.asteroids ? level.asteroidsAimingGizmo : weapon.aimingType == AimingType.earthQuake ? level.earthQuakeAimGizmo : level.medKitGizmo;
		Assert.True(gizmo.activeSelf);
		// On release the gizmo hides, the weapon's action prefab is cloned and the weapon falls
		// back to the default. The single bonus toggle plays Destroyed, so the bonus weapon is
		// armed only once.
		Play.Run("release");
		Assert.False(gizmo.activeSelf);
		Assert.Contains(Host.objects, g => g.name == weapon.actionPrefab.name + "(Clone)");
		Assert.Equal(level.defaultWeapon, level.currentWeapon);
		Assert.True(Play.All<Bonus_UIToggle>().Single().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Destroyed"));
	}

	[Fact]
	public void WinAndDefeat_AnOutlastedTimeLevelIsWonWithStarsThatAreSaved()
	{
		// Prefs go to a fresh temp file set after Play.Start, so NotFirstStart is written again
		// into that file.
		string prefs = Path.GetTempFileName();
		Play.Start("Enter");
		Host.PrefsFile = prefs;
		PlayerPrefs.SetString("NotFirstStart", "true");
		GameOnLevel.curLevel = new LevelScores(201, false, 0, 0);
		// Level 201 is a time level (see the level-start test), and 31 s of play must outlast it
		// and end on pnlWin.
		Play.Run("wait 0.5", "load GameOnLevel", "wait 31");
		GameOnLevel level = GameOnLevel.instance;
		Assert.True(Play.Shown("pnlWin") && level.gamePaused);
		int stars = PlayerPrefs.GetInt("level_201_stars");
		Assert.InRange(stars, 1, 3);
		// The event label carries the pollution rounded to a whole number; for example, 41.6 gives
		// WIN//42.
		Assert.Contains($"event Level_201/WIN//{Mathf.RoundToInt(level.polution)} metric1=1", GoogleAnalyticsV3.instance.hits);
		// Resetting the host and pointing it back at the same file checks that the unlock of level
		// 202 and the stars were kept in the file.
		Host.Reset();
		Host.PrefsFile = prefs;
		Assert.Equal("false", PlayerPrefs.GetString("level_202_locked"));
		Assert.Equal(stars, PlayerPrefs.GetInt("level_201_stars"));
		File.Delete(prefs);
	}

	[Fact]
	public void PauseAndSettings_PauseKeepsSoundSettingsAndLeavesTheLevel()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 1", "click btnPause");
		// Pausing must also set Time.timeScale to 0.
		Assert.True(level.gamePaused && Time.timeScale == 0 && Play.Shown("pnlPause"));
		// Both toggles are switched off while paused. After 3 s the listener volume and the music
		// volume must be 0, and both prefs must read False.
		Play.Run("click tgl_Sound", "click tgl_Music", "wait 3");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(("False", "False"), (PlayerPrefs.GetString("Sound"), PlayerPrefs.GetString("Music")));
		Assert.Equal(0, Object.FindObjectOfType<AudioMgr>().bgrMusic.volume);
		Play.Run("click btnResume");
		Assert.False(level.gamePaused || Play.Shown("pnlPause"));
		// An application pause must pause the level again and show the panel.
		Host.ApplicationPause(true);
		Assert.True(level.gamePaused && Play.Shown("pnlPause"));
		// Restart must replace the level: the old GameOnLevel destroyed, a new instance present
		// and music still off.
		Play.Run("click btnRestart", "wait 0.1");
		Assert.True(level == null && GameOnLevel.instance != null && !Object.FindObjectOfType<AudioMgr>().IsMusicOn);
		Play.Run("click btnPause", "click btnExit");
		Assert.Equal("Menu", Host.scene);
	}

	[Fact]
	public void PinchZoom_ClampsTheCameraAndScalesTheBackground()
	{
		Play.Start("GameOnLevel", 101);
		Play.Run("wait 3");
		// The camera starts at size 10, compared to two decimals.
		Assert.Equal(10, Camera.main.orthographicSize, 2);
		Play.Run("pinch 600", "wait 3");
		// Pinching 600 must reach 3.8, and the background scale follows 3.8 × 0.17741936 +
		// 0.22580642 = 0.9; the same line gives 2.0 at size 10.
		Assert.Equal(3.8f, Camera.main.orthographicSize, 2);
		Assert.Equal(3.8f * 0.17741936f + 0.22580642f, GameObject.FindWithTag("Background").transform.localScale.x, 2);
		Play.Run("pinch -190", "wait 3");
		// Pinching -190 widens by 190 × 10 / 720 ≈ 2.64, to about 6.44.
		Assert.Equal(3.8f + 190 * 10 / 720f, Camera.main.orthographicSize, 2);
		// Two more pinches of -190 would give about 11.72, so ending at 10 shows the size is
		// clamped there.
		Play.Run("pinch -190", "pinch -190", "wait 3");
		Assert.Equal(10, Camera.main.orthographicSize, 2);
	}

	[Fact]
	public void Tutorial_OpensPausedOnTheFirstStartAndClosingResumes()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101, firstStart: true);
		Play.Run("wait 1.1");
		// On a first start the tutorial must pause with timeScale 0, and NotFirstStart must have
		// been written by the game.
		Assert.True(Play.Shown("Tutorial_1(Clone)") && level.gamePaused && Time.timeScale == 0);
		Assert.True(PlayerPrefs.HasKey("NotFirstStart"));
		// Closing the tutorial must resume play with timeScale back at 1.
		Play.Run("click btnCloseTutorial");
		Assert.False(Play.Shown("Tutorial_1(Clone)") || level.gamePaused);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void Comics_PlaysAndATapEndsItIntoTheMenu()
	{
		Play.Start("Comics");
		Play.Run("wait 0.6");
		var comics = Object.FindObjectOfType<Comics>();
		Assert.True(comics.GetComponent<AudioSource>().isPlaying);
		Assert.True(comics.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Playing"));
		// The expected size is 5 × 720 / 1280 / 0.6 = 4.6875.
		Assert.Equal(5 * 720 / 1280f / 0.6f, comics.GetComponentInChildren<Camera>().orthographicSize, 3);
		Play.Run("touch 100 100", "release");
		Assert.Equal("Menu", Host.scene);
	}

	[Fact]
	public void Equations_NestMaxMinAndRandomInArithmetic()
	{
		// Max(2,Min(7,3))*4 - 10/5 + 7%4 = 3×4 - 2 + 3 = 13.
		Assert.Equal(13, EquationParser.parseMathString("Max(2,Min(7,3))*4-10/5+7%4"));
		// Min(6,Max(1,9)) is 6, so the result is 6 as long as Random(5,5) gives no more than 6.
		Assert.Equal(6, EquationParser.parseMathString("Max(Random(5,5),Min(6,Max(1,9)))"));
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German culture uses a comma as the decimal separator. The dotted 2.5 must still parse,
		// so Min(2.5,3)*2 = 5, and the finally block restores the culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { Assert.Equal(5, EquationParser.parseMathString("Min(2.5,3)*2")); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void SpriteFades_TheMenuStartPlaneFadesAndGoes()
	{
		Play.Start("Menu");
		var plane = Object.FindObjectOfType<FadeStartPlane>();
		Play.Run("wait 0.5");
		// Half a second in, the start plane must be partly faded, with an alpha between 0.05 and
		// 0.95; by 5.5 s it must be destroyed.
		Assert.InRange(plane.GetComponent<UnityEngine.UI.Image>().color.a, 0.05f, 0.95f);
		Play.Run("wait 5");
		Assert.True(plane == null);
	}

	[Fact]
	public void Motion_CloudsSpinMountainsSwingRocksFaceOutTheCameraShakesAndGizmosBlink()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 2");
		Transform planet = level.planet.transform, cloud = planet.GetComponentInChildren<CloudSlower>().transform;
		// The cloud must have moved off (4.5, 4.5) yet keep its distance from the origin, √40.5 ≈
		// 6.364, so it circles.
		Assert.NotEqual(new Vector3(4.5f, 4.5f), cloud.position);
		Assert.Equal(new Vector3(4.5f, 4.5f).magnitude, cloud.position.magnitude, 3);
		Transform mountain = planet.GetComponentInChildren<FlyingMountain>().transform;
		Vector3 min = planet.Find("MinPos").position, max = planet.Find("MaxPos").position;
		// The mountain lies on the segment from MinPos to MaxPos: its distances to the two ends
		// add up to their distance apart.
		Assert.Equal((max - min).magnitude, (mountain.position - min).magnitude + (max - mountain.position).magnitude, 3);
		Transform rock = planet.Find("Rock");
		// The rock's up must point away from the planet centre, to within 1 degree.
		Assert.Equal(0, Vector3.Angle(rock.up, rock.position - planet.position), 1);
		Transform camera = Camera.main.transform;
		camera.GetComponent<ShakeCamera>().ShakeCameraNow(2);
		Play.Run("wait 0.1");
		// A 2-second shake must move the camera at 0.1 s and leave it back at (0, 0, -10) after 3
		// more seconds.
		Assert.NotEqual(new Vector3(0, 0, -10), camera.localPosition);
		Play.Run("wait 3");
		Assert.Equal(new Vector3(0, 0, -10), camera.localPosition);
		level.medKitGizmo.SetActive(true);
		Play.Run("wait 0.1");
		// The blinking alpha is (cos(10t) + 3) / 4 at the current time, so it swings between 0.5
		// and 1.
		Assert.Equal((Mathf.Cos(Time.time * 10) + 3) / 4, level.medKitGizmo.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.color.a, 4);
	}

	[Fact]
	public void TrailAndLayers_TheTrailKeepsItsLengthBehindTheShotAndRenderersTakeTheirLayer()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 1", "touch 640 300", "move 700 300", "wait 0.5", "release", "wait 0.5");
		var shot = Object.FindObjectOfType<WPrefab_FireBall>();
		Mesh mesh = shot.transform.Find("trail").GetComponent<MeshFilter>().mesh;
		// Two triangles cover the four trail vertices: 0,1,3 and 0,3,2.
		Assert.Equal(new[] { 0, 1, 3, 0, 3, 2 }, mesh.triangles);
		// The midpoints of vertex pairs 0–1 and 2–3 must be 1 unit apart, the trail's length.
		Assert.Equal(1, ((mesh.vertices[0] + mesh.vertices[1]) / 2 - (mesh.vertices[2] + mesh.vertices[3]) / 2).magnitude, 3);
		shot.transform.localScale = new Vector3(1, 2, 1);
		Play.Run("wait 0.1");
		// After the shot's y scale is doubled, the front edge's midpoint must sit at the top of
		// the sprite's bounds.
		Assert.Equal(shot.GetComponent<SpriteRenderer>().sprite.bounds.max.y, ((mesh.vertices[0] + mesh.vertices[1]) / 2).y, 3);
		Renderer trees = level.planet.transform.Find("Assets").GetChild(0).GetComponent<Renderer>();
		Assert.Equal(("Assets", 2), (trees.sortingLayerName, trees.sortingOrder));
		Assert.Equal("Materics", level.planet.transform.Find("Materics").GetComponent<SpriteRenderer>().sortingLayerName);
	}

	[Fact]
	public void Hud_FpsSliderUfoAndTheVolcanosVoice()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 1.5");
		// There must be exactly one label; the number after its first four characters is the frame
		// rate, expected to be 28 to 32.
		Assert.InRange(int.Parse(GUI.labels.Single().Substring(4)), 28, 32);
		Assert.True(level.vulcano.GetComponents<AudioSource>()[0].isPlaying);
		Play.Run("wait 20");
		var slider = Object.FindObjectOfType<EnemiesSlider>().transform;
		// Lerp with t = 1 gives the second point, so the handle (child 0) must sit exactly at
		// child 2's anchored position.
		Assert.Equal(Vector2.Lerp(slider.GetChild(1).GetComponent<RectTransform>().anchoredPosition, slider.GetChild(2).GetComponent<RectTransform>().anchoredPosition, 1),
			slider.GetChild(0).GetComponent<RectTransform>().anchoredPosition);
		Assert.NotEmpty(Play.All<EnemyUfo>());
		foreach (EnemyUfo ufo in Play.All<EnemyUfo>())
			Assert.True(ufo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(ufo.planetPoint.GetComponent<PlanetPoint>().pointType == EnemyType.water ? "OverWater" : "OverLand"));
		// Setting the pollution straight to 70 must switch the volcano's Animator to Sad within
		// 0.1 s.
		level.polution = 70;
		Play.Run("wait 0.1");
		Assert.True(level.vulcano.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Sad"));
	}
}
