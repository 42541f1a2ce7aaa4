// The rules, branches and error paths that play rests on.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game's components through a scripted harness, from pure calculations such as delay
/// curves, time formatting and expression parsing to whole levels that are started, advanced by
/// timed waits, touches and clicks, and then read back through texts, panels, player prefs and
/// component state. Each test starts its own scene, so scene state does not carry between tests;
/// the level-based tests open level 101 unless they need endless mode (103) or the menus ("Enter",
/// "Menu"). Private state is reached by reflection only to check the free planet-point lists.
/// </summary>
public class RuleTests
{
	[Fact]
	public void GetEnemyDelay_FallsLinearlyToItsMinimumOrWavesInEndlessMode()
	{
		// Five enemies with delays from 6 down to 2: enemy 1 gets 6, enemy 4 already gets the
		// minimum 2, and enemy 9 stays clamped at 2. The 0.3 margins absorb float error.
		var template = new EnemiesOnLevelTemplate { type = LevelType.enemiesNumber, numOfEnemiesOnLevel = 5, maxEnemyDelay = 6, minEnemyDelay = 2, endlessModeDelayT = 10 };
		Assert.InRange(template.GetEnemyDelay(1), 5.7f, 6.3f);
		Assert.InRange(template.GetEnemyDelay(4), 1.7f, 2.3f);
		Assert.InRange(template.GetEnemyDelay(9), 1.7f, 2.3f);
		template.type = LevelType.time;
		// In time mode the minimum comes at enemy 3 instead, so enemy 2 sits halfway, at 4.
		template.minDelayEnemyIndex = 3;
		Assert.InRange(template.GetEnemyDelay(2), 3.7f, 4.3f);
		template.type = LevelType.endlessMode;
		Assert.InRange(template.GetEnemyDelay(1), 5.7f, 6.3f);
		// In endless mode the fall to 2 is spread over endlessModeDelayT, reaching it at enemy 11.
		Assert.InRange(template.GetEnemyDelay(11), 1.7f, 2.3f);
	}

	[Fact]
	public void EndlessMode_IsChosenByLevelRangeTimedSavedEveryTenSecondsAndAtTheEnd()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 103);
		// The stored best of 5 seconds must show as the previous time, and the enemy slider is
		// hidden in this mode.
		PlayerPrefs.SetFloat("EndlessLevel_1", 5);
		Play.Run("wait 0.1");
		Assert.Equal((LevelType.endlessMode, 103), (level.EGTemplate.type, level.EGTemplate.minLevel));
		Assert.Equal(("endless mode", "", "0:00:05"), (Play.Text("txtLevel"), Play.Text("txtLevelValue"), Play.Text("txtPrevTime")));
		Assert.False(Play.Shown("sld_Enemies"));
		Play.Run("wait 10.1");
		Assert.Equal("0:00:10", Play.Text("txtTime"));
		// After about ten seconds the running time has already been saved, before the level ends.
		Assert.InRange(PlayerPrefs.GetFloat("EndlessLevel_1"), 9.9f, 10.1f);
		level.polution = 100;
		Play.Run("wait 1");
		Assert.True(Play.Shown("pnlEndlessModeFin"));
		Assert.Equal(("0:00:10", "The best result:0:00:05"), (Play.Text("Time"), Play.Text("PrevTime")));
		// At full pollution the level ends; the saved time has grown past 10, but the panel still
		// shows the old best of 5.
		Assert.InRange(PlayerPrefs.GetFloat("EndlessLevel_1"), 10.1f, 10.3f);
	}

	[Fact]
	public void WinDefeat_StarsAreForPollutionBelow61_41_21()
	{
		// Each pair sits at or just below a boundary: 61 earns no star, 60 earns one, 40 two and
		// 20 three.
		foreach (var (polution, stars) in new[] { (61f, 0), (60f, 1), (40f, 2), (20f, 3) })
		{
			GameOnLevel level = Play.Start("GameOnLevel", 101);
			Play.Run("wait 0.1");
			level.polution = polution;
			level.WinDefeat(true);
			Assert.Equal<object>(stars, GameObject.Find("pnlWin").GetComponent<Animator>().values["Stars"]);
			Assert.Equal(stars, PlayerPrefs.GetInt("level_101_stars"));
			// The star count must agree in three places: the animator value, the saved prefs and
			// the visible star objects.
			Assert.Equal(stars, Enumerable.Range(1, 3).Count(s => Play.Shown("star_" + s)));
		}
	}

	[Fact]
	public void Update_FullPollutionLosesTheLevel()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 3");
		// Just under 100, so only the pollution gained during the next second pushes it over; the
		// label is then capped at "100%".
		level.polution = 99.99f;
		Play.Run("wait 1");
		Assert.True(Play.Shown("pnlDefeat") && level.gamePaused);
		Assert.Equal("100%", Play.Text("txtPolution"));
		// A loss must not unlock the next level.
		Assert.False(PlayerPrefs.HasKey("level_102_locked"));
	}

	[Fact]
	public void ParseMathString_BadInputGivesZero()
	{
		// Malformed expressions give 0 instead of an exception.
		Assert.Equal(0, EquationParser.parseMathString("2+*3"));
		Assert.Equal(0, EquationParser.parseMathString("Max(2"));
	}

	[Fact]
	public void FormatTime_IsHoursMinutesSeconds()
	{
		// Fractions of a second are dropped, not rounded: 3725.9 is 1 h, 2 min, 5 s, and 59.99
		// stays at 59 seconds.
		Assert.Equal("1:02:05", GameOnLevel.FormatTime(3725.9f));
		Assert.Equal("0:00:59", GameOnLevel.FormatTime(59.99f));
	}

	[Fact]
	public void EnemyDestroyed_GivesItsGroundOrWaterPointBack()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 20");
		// Reads the private free-point list for a point type by building its field name.
		LinkedList<Transform> Free(string type) => (LinkedList<Transform>)typeof(GameOnLevel).GetField("PlanetPoints_" + type, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(level);
		Assert.Contains(Play.All<Enemy>(), e => e.planetPoint.GetComponent<PlanetPoint>().pointType == EnemyType.water);
		// ToList copies the enemies, because each one is destroyed inside the loop.
		foreach (Enemy enemy in Play.All<Enemy>().ToList())
		{
			Transform point = enemy.planetPoint;
			LinkedList<Transform> free = Free(point.GetComponent<PlanetPoint>().pointType == EnemyType.water ? "Water" : "Ground");
			Assert.DoesNotContain(point, free);
			Object.Destroy(enemy.gameObject);
			// The short wait lets the destruction take effect before the list is checked again.
			Play.Run("wait 0.03");
			Assert.Contains(point, free);
		}
	}

	[Fact]
	public void BonusToggle_CountsUpAndEachUseCountsDownUntilItGoes()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 0.6");
		Weapon quake = level.EGTemplate.BonusWeapons[1];
		Text count = level.AddBonus(quake).GetComponentInChildren<Text>();
		level.AddBonus(quake);
		level.AddBonus(quake);
		Assert.Equal("x3", count.text);
		// One use of the bonus: select its toggle, touch the target, release, and wait for the
		// effect.
		string[] use = { "click tglBonus(Clone)", "touch 640 300", "release", "wait 0.6" };
		Play.Run(use);
		Assert.Equal("x2", count.text);
		Play.Run(use);
		// With a single charge left, the counter shows nothing instead of "x1".
		Assert.Equal("", count.text);
		Play.Run(use);
		Assert.True(count.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Destroyed"));
		Assert.Equal(3, Play.All<Transform>().Count(t => t.name == "EarthQuake(Clone)"));
		// The third use empties the toggle, three quakes have spawned in all, and the weapon falls
		// back to the default.
		Assert.Equal(level.defaultWeapon, level.currentWeapon);
	}

	[Fact]
	public void Shooting_IsLimitedByTheFireRate()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		// The first touch-and-release fires; touching again at once must not draw the beam.
		Play.Run("wait 1", "touch 640 300", "move 700 300", "release", "touch 640 300");
		Assert.False(level.GetComponent<LineRenderer>().enabled);
		Play.Run("release", "wait 0.5", "touch 640 300");
		Assert.True(level.GetComponent<LineRenderer>().enabled);
	}

	[Fact]
	public void CloudSlower_DragsAShotInsideItAndLetsItGoOutside()
	{
		GameOnLevel level = Play.Start("GameOnLevel", 101);
		Play.Run("wait 0.5");
		Transform cloud = level.planet.GetComponentInChildren<CloudSlower>().transform;
		var shot = ((Transform)Object.Instantiate(level.defaultWeapon.actionPrefab, cloud.position, Quaternion.identity)).GetComponent<Rigidbody2D>();
		// The shot starts at the cloud's centre and is pushed outward, so it leaves the cloud
		// within the second wait.
		shot.AddForce(cloud.position.normalized * 8, ForceMode2D.Impulse);
		Play.Run("wait 0.05");
		Assert.Equal(2, shot.drag);
		Play.Run("wait 1");
		Assert.Equal(level.drag, shot.drag);
	}

	[Fact]
	public void Bonus_NotCollectedFadesAwayAfterItsLifeTime()
	{
		Play.Start("GameOnLevel", 101);
		Bonus bonus = Play.WaitFor<Bonus>();
		Play.Run("wait 7");
		// At 7 seconds the bonus is still fully opaque; by 9.5 it has faded and been destroyed,
		// which Unity's overloaded == reports as null.
		Assert.Equal(1, bonus.GetComponentInChildren<SpriteRenderer>().color.a);
		Play.Run("wait 2.5");
		Assert.True(bonus == null);
	}

	[Fact]
	public void FadeOutSprite_HidesItsParentOnceAllChildrenHaveFaded()
	{
		Play.Start("Menu");
		var parent = new GameObject("parent");
		var fade = new GameObject("fading", typeof(FadeOutSprite)).GetComponent<FadeOutSprite>();
		fade.transform.SetParent(parent.transform);
		for (int i = 0; i < 2; i++)
			new GameObject("sprite", typeof(SpriteRenderer)).transform.SetParent(fade.transform);
		(fade.fadeChildren, fade.actionOnParent, fade.actionOnFaded, fade.fadeTime) = (true, true, ActionOnFaded.hide, 0.5f);
		fade.FadeOut(0.2f);
		// With a 0.2 s delay and a 0.5 s fade, both sprites are partly faded at 0.5 s.
		Play.Run("wait 0.5");
		Assert.All(fade.GetComponentsInChildren<SpriteRenderer>(), s => Assert.InRange(s.color.a, 0.1f, 0.9f));
		Play.Run("wait 0.5");
		Assert.False(parent.activeSelf);
		// Hiding only deactivates the parent; the object itself still exists.
		Assert.True(parent != null);
	}

	[Fact]
	public void Purchases_KeepAnUnboughtGalaxyLockedWhateverThePrefsSay()
	{
		Play.Start("Enter");
		// The prefs claim the level is unlocked, yet without the galaxy_2VG purchase the click
		// keeps the player on the menu.
		PlayerPrefs.SetString("level_202_locked", "false");
		Play.Run("wait 0.5", "click Level2_02");
		Assert.Equal("Menu", Host.scene);
		Assert.True(Play.Child("Level2_02", "Locker").activeSelf);
		StoreInventory.GiveItem("galaxy_2VG", 1);
		Assert.False(Play.Child("Level2_02", "Locker").activeSelf);
	}

	[Fact]
	public void Share_TheTwitterImageUploadAlsoGivesGalaxy3()
	{
		Play.Start("Enter");
		// Registers a Twitter account so the share button goes ahead, which must grant galaxy_3VG
		// and unlock its first level.
		SoomlaProfile.accounts[Provider.TWITTER] = new UserProfile(Provider.TWITTER);
		Play.Run("wait 0.5", "click btnShareTwitter");
		Assert.Equal(1, StoreInventory.GetItemBalance("galaxy_3VG"));
		Assert.False(Play.Child("Level3_01", "Locker").activeSelf);
	}
}
