// The host's part, as Unity's scenes and assets would hold it: builds Volcano's scenes and Resources from code with
// blank art and short silent clips, only the objects, names, tags, components and wiring the scripts look up.
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Volcano
{
	/// <summary>
	/// Set once by Assets and then read by the scene builders (blank by Spr, analytics by Enter,
	/// the rest by Level), so Assets must have run before any scene is built.
	/// </summary>
	static Sprite blank;
	static Weapon fireBallWeapon;
	static Transform[] explosions;
	static BonusCarier bonusCarier;
	static Toggle bonusToggle;
	static GoogleAnalyticsV3 analytics;

	// Registers every scene and asset; the game then starts with Host.LoadScene("Enter").
	public static void Build()
	{
		Host.Assets(Assets);
		Host.Scene("Enter", Enter);
		Host.Scene("Menu", Menu);
		Host.Scene("GameOnLevel", Level);
		Host.Scene("Comics", Comics);
	}

	static void Assets()
	{
		// Must come first: Spr gives this sprite to every renderer, so any Spr call before it
		// would get null.
		blank = Blank("Blank");
		analytics = Obj("GAv3", null, typeof(GoogleAnalyticsV3)).Get<GoogleAnalyticsV3>();
		// Order matters: Level takes index 0, 1, 2 and 3 as the ground, water, air and self
		// explosion prefabs.
		explosions = new[] { "Ground", "Water", "Air", "Self" }.Select(e => Obj(e + "Explosion", null).transform).ToArray();
		Host.Asset("PromoImage", new Texture2D(512, 512, TextureFormat.ARGB32, false));
		// Galaxies 1 to 3 each get a background sprite and a 60 s music clip, for example
		// "Galaxy_2_Bgr" and "music_g_2".
		for (int g = 1; g <= 3; g++)
		{
			Host.Asset("Galaxy_" + g + "_Bgr", Blank("Galaxy_" + g + "_Bgr"));
			Host.Asset("music_g_" + g, Clip("music_g_" + g, 60));
		}

		GameObject fireBall = Spr(Obj("FireBall", null)).gameObject;
		// The Rigidbody2D is added before WPrefab_FireBall, whose Awake looks it up.
		fireBall.AddComponent<Rigidbody2D>();
		fireBall.AddComponent<CircleCollider2D>().radius = 0.2f;
		fireBall.AddComponent<ConstantTrail>().mat = new Material();
		fireBall.AddComponent<WPrefab_FireBall>();
		fireBallWeapon = Weapon("FireBall", AimingType.trajectory, fireBall);

		GameObject bonus = Obj("Bonus", null);
		// The bonus starts with its Icon hidden and its Parachute shown.
		Spr(Obj("Icon", bonus.transform)).gameObject.SetActive(false);
		Spr(Obj("Parachute", bonus.transform));
		bonus.AddComponent<CircleCollider2D>().radius = 0.4f;
		bonus.AddComponent<FadeOutSprite>();
		bonus.AddComponent<Bonus>().bonusTake = Clip("bonusTake");
		GameObject carier = Spr(Obj("BonusCarier", null)).gameObject;
		carier.AddComponent<Rigidbody2D>();
		carier.AddComponent<CircleCollider2D>().radius = 0.3f;
		// The carrier is given the Bonus prefab it will drop.
		bonusCarier = carier.AddComponent<BonusCarier>();
		bonusCarier.bonusPrefab = bonus.Get<Bonus>();

		// Its click (not its value) picks the weapon, as the scene's click event does.
		GameObject toggle = Btn("tglBonus", null, null, 0, 0);
		// Btn was passed a null click, so the only listener on this button is the Bonus_UIToggle
		// handler added next.
		bonusToggle = toggle.AddComponent<Toggle>();
		toggle.Get<Button>().onClick.AddListener(toggle.AddComponent<Bonus_UIToggle>().OnToggleClick);
		// Anim takes pairs: the condition "destroy=True" leads to the state "Destroyed".
		Anim(toggle, "destroy=True", "Destroyed");
		UI("Background", toggle.transform, 0, 0, typeof(Image));
		Label("Count", toggle.transform, "");

		foreach (string name in new[] { "1", "Asteroids", "EarthQuake", "MedKit" })
		{
			// The two AudioSources are told apart by index: the second gets the "close" clip. The
			// "Tutorial_" prefix is also how Show lists these as windows.
			GameObject window = UI("Tutorial_" + name, null, 0, 0, typeof(AudioSource), typeof(AudioSource), typeof(Tutorial));
			window.GetComponents<AudioSource>()[1].clip = Clip("close");
			Label("txtTutorial", window.transform, "How to play: " + name);
			Btn("btnCloseTutorial", window.transform, window.Get<Tutorial>().CloseTutorial);
			Host.Asset("Tutorial_" + name, window);
		}
		// Registered under the "Weapons/" path, unlike the tutorials.
		foreach (string name in new[] { "AsteroidsGizmo", "EarthQuakeGizmo", "MedKitGizmo" })
		{
			GameObject gizmo = Obj(name, null, typeof(GizmoBlinking));
			Spr(Obj("Gizmo", gizmo.transform));
			Host.Asset("Weapons/" + name, gizmo);
		}

		GameObject vulcano = Spr(Obj("Vulcano", null)).gameObject;
		// Two AudioSources are added, as with enemies and tutorials; the scripts tell them apart
		// by order.
		vulcano.AddComponent<AudioSource>();
		vulcano.AddComponent<AudioSource>();
		Anim(vulcano, "Polution=1", "Sad");
		// The shooting point sits 0.8 units above the volcano's origin.
		Obj("ShootingPoint", vulcano.transform).At(0, 0.8f);
		var v = vulcano.AddComponent<Vulcano>();
		v.startClips = new[] { Clip("hello", 2) };
		v.idleClips = new[] { Clip("idle", 2) };
		v.idleClipsSick = new[] { Clip("sick", 2) };
		v.shootClips = new[] { Clip("shoot") };
		v.chihnul = Clip("chihnul");
		Host.Asset("Vulcano", vulcano);

		// One planet object is registered under every level's path.
		GameObject planet = Planet();
		// EnemyChances pairs with EnemyTypes by position (ground 50, water 30, UFO 20) and
		// BonusesChances with BonusWeapons (Asteroids 40, EarthQuake 30, MedKit 30); both sets add
		// up to 100.
		var basis = new EnemiesOnLevelTemplate
		{
			numOfEnemiesOnLevel = 5, timeOnLevel = 30, maxEnemyDelay = 6, minEnemyDelay = 3, enemyDamage = 0.3f,
			planetRegenerationSpeed = 0.2f, bonusGenDelayEqn = "Random(8,12)", bonusLifeTime = 8,
			EnemyTypes = { Enemy("Enemy_Ground", EnemyType.ground, false), Enemy("Enemy_Water", EnemyType.water, false), Enemy("Enemy_Ufo", EnemyType.flying, true) },
			EnemyChances = { 50, 30, 20 },
			BonusWeapons = { Weapon("Asteroids", AimingType.asteroids, Obj("Asteroids", null)), Weapon("EarthQuake", AimingType.earthQuake, Obj("EarthQuake", null)),
				Weapon("MedKit", AimingType.medKit, Obj("MedKit", null)) },
			BonusesChances = { 40, 30, 30 },
		};
		var templates = new EnemiesOnLevelTemplates { Templates = new List<EnemiesOnLevelTemplate>() };
		// Each tuple gives a level range: (enemiesNumber, 101, 102) makes one template for levels
		// 101–102 plus the assets Planets/Planet_101 and Planets/Planet_102. VulcanoMenu numbers
		// the third button of galaxy g as g*100+3, so 103, 203 and 303 are the endless levels.
		foreach (var (type, min, max) in new[] { (LevelType.enemiesNumber, 101, 102), (LevelType.time, 201, 202), (LevelType.enemiesNumber, 301, 302),
			(LevelType.endlessMode, 103, 103), (LevelType.endlessMode, 203, 203), (LevelType.endlessMode, 303, 303) })
		{
			// Each template copies basis and then sets only its type and level range.
			templates.Templates.Add(new EnemiesOnLevelTemplate(basis) { type = type, minLevel = min, maxLevel = max });
			for (int i = min; i <= max; i++)
				Host.Asset("Planets/Planet_" + i, planet);
		}
		Host.Asset("EnemiesOnLevelTemplates", templates);
	}

	// Water, materics and assets with their materials, the volcano's place, enemy points, a cloud, a flying mountain, a rock.
	static GameObject Planet()
	{
		GameObject planet = Obj("Planet", null);
		// The radius 4.25 is the same one used for VulcanoPos and for the enemy points below, so
		// all of them sit on the surface.
		planet.AddComponent<CircleCollider2D>().radius = 4.25f;
		Spr(Obj("WaterSprite", Obj("Water", planet.transform).transform));
		Obj("Materics", planet.transform, typeof(MeshFilter), typeof(MeshRenderer)).Get<MeshRenderer>().sharedMaterial = new Material();
		var layer = Spr(Obj("Trees", Obj("Assets", planet.transform).transform)).gameObject.AddComponent<RendererSortingLayer>();
		layer.sortingLayerName = "Assets";
		layer.orderInLayer = 2;
		Obj("VulcanoPos", planet.transform).At(0, 4.25f);
		GameObject points = Obj("PlanetPoints", planet.transform);
		// The angles come in pairs mirrored about 90° (100/80, 104/76, …), so the points spread
		// out on both sides of the top, where the volcano is. Angle 100 gives about (-0.74, 4.19).
		float[] angles = { 100, 80, 104, 76, 108, 72, 96, 84, 92, 88 };
		for (int i = 0; i < angles.Length; i++)
		{
			var position = Quaternion.Euler(0, 0, angles[i]) * new Vector3(4.25f, 0, 0);
			GameObject point = Obj("Point_" + i, points.transform).At(position.x, position.y);
			// Turns the point's up axis outward along its radius.
			point.transform.rotation = Quaternion.LookRotation(Vector3.forward, position);
			// Points 0 to 5 take ground enemies and points 6 to 9 take water enemies.
			point.AddComponent<PlanetPoint>().pointType = i < 6 ? EnemyType.ground : EnemyType.water;
		}
		GameObject cloud = Spr(Obj("Cloud", planet.transform).At(4.5f, 4.5f)).gameObject;
		cloud.AddComponent<CircleCollider2D>().radius = 1;
		cloud.AddComponent<CloudSlower>();
		var rotation = cloud.AddComponent<Rotation>();
		// The cloud circles the planet at speed 5 instead of spinning in place.
		rotation.rotateAboutParent = true;
		rotation.rotSpeed = 5;
		GameObject mountain = Spr(Obj("FlyingMountain", planet.transform).At(-5.5f, -3)).gameObject;
		mountain.tag = "FlyingObjectCollider";
		mountain.AddComponent<CircleCollider2D>();
		mountain.AddComponent<FlyingMountain>();
		// The mountain's two limit points lie 0.3 and 0.2 units either side of its centre.
		Obj("MinPos", mountain.transform).At(0.3f, 0.2f);
		Obj("MaxPos", mountain.transform).At(-0.3f, -0.2f);
		Spr(Obj("Rock", planet.transform).At(-3, 3.2f)).gameObject.AddComponent<LookAt>();
		// The Planet component is added last, once all its children exist.
		planet.AddComponent<Planet>();
		return planet;
	}

	static Enemy Enemy(string name, EnemyType type, bool ufo)
	{
		GameObject e = Spr(Obj(name, null)).gameObject;
		e.AddComponent<CircleCollider2D>();
		e.AddComponent<AudioSource>();
		e.AddComponent<AudioSource>();
		// Rule pairs: Destroy=10 leads to Destroyed, and the Water flag picks OverWater or
		// OverLand.
		Anim(e, "Destroy=10", "Destroyed", "Water=True", "OverWater", "Water=False", "OverLand");
		e.AddComponent<FadeOutSprite>();
		// EnemyUfo is stored as an Enemy, so it derives from Enemy and gets the same type and
		// sounds.
		Enemy enemy = ufo ? e.AddComponent<EnemyUfo>() : e.AddComponent<Enemy>();
		enemy.type = type;
		enemy.destructionAudios = new[] { Clip("boom") };
		return enemy;
	}

	static Weapon Weapon(string name, AimingType type, GameObject action)
	{
		// Each weapon is its own sprite object, "Weapon_" plus the name, and refers to the prefab
		// its action spawns.
		var weapon = Spr(Obj("Weapon_" + name, null)).gameObject.AddComponent<Weapon>();
		weapon.aimingType = type;
		weapon.actionPrefab = action.transform;
		return weapon;
	}

	static void Enter()
	{
		Obj("Enter", null, typeof(Enter));
		// Gets the analytics component Assets created.
		Obj("GoogleAnalytics", null, typeof(GoogleAnalyticsObject)).Get<GoogleAnalyticsObject>().analytics = analytics;
		Obj("SoomlaObject", null, typeof(SoomlaObject));
	}

	static void Menu()
	{
		Camera();
		Transform canvas = Canvas();
		VulcanoMenu menu = Obj("VulcanoMenu", null, typeof(VulcanoMenu)).Get<VulcanoMenu>();
		menu.galaxies = new Transform[3];
		for (int g = 1; g <= 3; g++)
		{
			// Galaxy g sits at y = 200 - 120g (80, -40, -160), and its three buttons at x = 120l -
			// 240 (-120, 0, 120). The third button of each galaxy is the endless one.
			Transform galaxy = menu.galaxies[g - 1] = UI("Galaxy_" + g, canvas, 0, 200 - g * 120).transform;
			for (int l = 1; l <= 3; l++)
			{
				bool endless = l == 3;
				GameObject button = UI((endless ? "Endless" : "Level") + g, galaxy, l * 120 - 240, 0, typeof(Button),
					endless ? typeof(LevelSelectButtonEndlessMode) : typeof(LevelSelectButton));
				// The endless button is also fetched as a LevelSelectButton, so
				// LevelSelectButtonEndlessMode derives from it.
				button.Get<Button>().onClick.AddListener(button.Get<LevelSelectButton>().OnClick);
				Label("lvlIndex", button.transform, "");
				Transform stars = UI("Stars", button.transform, 0, -40).transform;
				// Six slots: three "Star" (hidden) and three "NoStar" (shown), at x = -20, 0 and
				// 20.
				for (int s = 0; s < 6; s++)
					UI(s < 3 ? "Star" : "NoStar", stars, s % 3 * 20 - 20, 0, typeof(Image)).SetActive(s >= 3);
				UI("Locker", button.transform, 0, 0, typeof(Image));
				if (endless)
					Label("Time", button.transform, "", 0, 40);
			}
		}
		Btn("btnBuyGalaxy2", canvas, () => menu.BuyItem(SoomlaStoreAssets.GALAXY2_LTVG.ItemId), 500, 200);
		Btn("btnBuyGalaxy3", canvas, () => menu.BuyItem(SoomlaStoreAssets.GALAXY3_LTVG.ItemId), 500, 100);
		Btn("btnNoAds", canvas, () => menu.BuyItem(SoomlaStoreAssets.NO_ADS_LTVG.ItemId), 500, 0);
		Btn("btnShareFacebook", canvas, () => menu.ShareForGalaxy3(false), 500, -100);
		Btn("btnShareTwitter", canvas, () => menu.ShareForGalaxy3(true), 500, -200);
		// The wait and error windows are built and then hidden; the store and share buttons show
		// the wait window again.
		menu.soomlaLoadingWindow = UI("grp_Soomla_Bgr", canvas, 0, 0);
		Label("txtWait", menu.soomlaLoadingWindow.transform, "Please wait...");
		menu.soomlaLoadingWindow.SetActive(false);
		GameObject error = menu.errorWindow = UI("pnlError", canvas, 0, 0);
		Label("txtError", error.transform, "Something went wrong. Try again later.");
		Btn("btnCloseError", error.transform, () => error.SetActive(false));
		error.SetActive(false);
		UI("FadeStartPlane", canvas, 0, 0, typeof(Image), typeof(FadeStartPlane));
		AudioMgr(Clip("menu music", 60));
	}

	static void Level()
	{
		Camera().AddComponent<ShakeCamera>();
		GameObject background = Spr(Obj("Background", null)).gameObject;
		background.tag = "Background";
		// The LineRenderer on the same object is what Show reads as the trajectory preview.
		GameOnLevel level = Obj("GameOnLevel", null, typeof(LineRenderer), typeof(AudioSource), typeof(GameOnLevel)).Get<GameOnLevel>();
		level.defaultWeapon = fireBallWeapon;
		level.groundExplosionPrefab = explosions[0];
		level.waterExplosionPrefab = explosions[1];
		level.airExplosionPrefab = explosions[2];
		level.selfExplosionPrefab = explosions[3];
		level.bonusCarier = bonusCarier;
		level.bonusToggle = bonusToggle;
		level.musicWin = Clip("win", 3);
		level.musicDefeat = Clip("defeat", 3);

		Transform canvas = Canvas();
		GameObject pause = Window("pnlPause", canvas, level);
		// Child 0 is the "Panel" that Window creates first.
		Transform panel = pause.transform.GetChild(0);
		// Resume both unpauses the level and hides the pause window.
		Btn("btnResume", panel, () => { level.Pause(false); pause.SetActive(false); }, 0, 100);
		// Both toggles start on; their handlers ignore the new value and flip the level's own
		// setting.
		Tgl("tgl_Sound", panel, on => level.toggleSound());
		Tgl("tgl_Music", panel, on => level.toggleMusic());
		GameObject win = Window("pnlWin", canvas, level);
		win.AddComponent<Animator>();
		for (int s = 1; s <= 3; s++)
			UI("star_" + s, win.transform.GetChild(0), s * 60 - 120, 100, typeof(Image)).SetActive(false);
		Window("pnlDefeat", canvas, level);
		Transform endless = Window("pnlEndlessModeFin", canvas, level).transform.GetChild(0);
		Label("Time", endless, "", 0, 100);
		Label("PrevTime", endless, "", 0, 60);
		Label("txtLevel", canvas, "Level", -100, 320);
		Label("txtLevelValue", canvas, "", -40, 320);
		Label("txtPolution", UI("img_Polution", canvas, 100, 320, typeof(Image)).transform, "");
		Transform slider = UI("sld_Enemies", canvas, 400, 320, typeof(EnemiesSlider)).transform;
		foreach (var (name, x) in new[] { ("Icon", -100), ("Left", -100), ("Right", 100) })
			UI(name, slider, x, 0, typeof(Image));
		Label("txtTime", canvas, "", 400, 320);
		Label("txtPrevTime", canvas, "", 400, 290);
		// Pause both stops the level and shows the window.
		Btn("btnPause", canvas, () => { level.Pause(true); pause.SetActive(true); }, -580, 300).Get<RectTransform>().sizeDelta = new Vector2(80, 80);
		UI("tglGroup", canvas, -580, 150, typeof(ToggleGroup), typeof(VerticalButtons)).Get<RectTransform>().sizeDelta = new Vector2(80, 300);
		Obj("FPSCounter", null, typeof(FPSCounter));
		// The level's AudioMgr gets no music clip; the win and defeat clips are on GameOnLevel.
		AudioMgr(null);
	}

	// A window whose first child is the panel with the restart and exit buttons.
	static GameObject Window(string name, Transform canvas, GameOnLevel level)
	{
		GameObject window = UI(name, canvas, 0, 0);
		Transform panel = UI("Panel", window.transform, 0, 0).transform;
		// Restart is at the panel centre and exit is 100 units below it.
		Btn("btnRestart", panel, level.RestartLevel, 0, 0);
		Btn("btnExit", panel, level.ExitLevel, 0, -100);
		return window;
	}

	static void Comics()
	{
		GameObject comics = Obj("Comics", null, typeof(AudioSource));
		comics.Get<AudioSource>().clip = Clip("comics", 20);
		Anim(comics, "StartComics=True", "Playing");
		// The comics camera is a child, 10 units back.
		Obj("Camera", comics.transform, typeof(Camera)).transform.localPosition = new Vector3(0, 0, -10);
		comics.AddComponent<Comics>();
	}

	static GameObject Camera()
	{
		GameObject camera = Obj("Main Camera", null, typeof(Camera));
		camera.tag = "MainCamera";
		// Show prints this size as the level's zoom.
		camera.Get<Camera>().orthographicSize = 10;
		return camera.At(0, 0, -10);
	}

	/// <summary>
	/// Centred on the screen: at 1280x720 it sits at (640, 360), and its children are placed
	/// relative to that point.
	/// </summary>
	static Transform Canvas() => UI("Canvas", null, Screen.width / 2f, Screen.height / 2f, typeof(Canvas)).transform;

	static void AudioMgr(AudioClip music)
	{
		GameObject audio = Obj("AudioMgr", null);
		Obj("Music", audio.transform, typeof(AudioSource)).Get<AudioSource>().clip = music;
		audio.AddComponent<AudioMgr>();
	}

	static GameObject Obj(string name, Transform parent, params Type[] types)
	{
		var g = new GameObject(name, types);
		// Scale and rotation are reset only when there is a parent; the local position is always
		// set to (0, 0).
		if (parent)
		{
			g.transform.SetParent(parent);
			g.transform.localScale = Vector3.one;
			g.transform.localRotation = Quaternion.identity;
		}
		return g.At(0, 0);
	}

	static GameObject At(this GameObject g, float x, float y, float z = 0)
	{
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	static T Get<T>(this GameObject g) => g.GetComponent<T>();

	/// <summary>
	/// RectTransform is put first in the component list given to the new object.
	/// </summary>
	static GameObject UI(string name, Transform parent, float x, float y, params Type[] types) =>
		Obj(name, parent, types.Prepend(typeof(RectTransform)).ToArray()).At(x, y);

	static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
	{
		var label = UI(name, parent, x, y, typeof(Text)).Get<Text>();
		label.text = text;
		return label;
	}

	static GameObject Btn(string name, Transform parent, UnityAction click, float x = 0, float y = 0)
	{
		GameObject button = UI(name, parent, x, y, typeof(Button));
		if (click != null)
			button.Get<Button>().onClick.AddListener(click);
		return button;
	}

	static void Tgl(string name, Transform parent, UnityAction<bool> changed)
	{
		var toggle = UI(name, parent, 0, 0, typeof(Toggle)).Get<Toggle>();
		// isOn is set before the listener is added, so setting the starting value does not call
		// the handler.
		toggle.isOn = true;
		toggle.onValueChanged.AddListener(changed);
	}

	static SpriteRenderer Spr(GameObject g)
	{
		// Each renderer gets the shared blank sprite but its own new Material.
		var renderer = g.AddComponent<SpriteRenderer>();
		renderer.sprite = blank;
		renderer.sharedMaterial = new Material();
		return renderer;
	}

	static Sprite Blank(string name)
	{
		Sprite sprite = Sprite.Create(new Texture2D(64, 64, TextureFormat.ARGB32, false), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 64);
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// Mono at 8000 Hz: the default 0.5 s gives 4000 samples, and 60 s gives 480000.
	/// </summary>
	static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);

	static void Anim(GameObject g, params string[] rules)
	{
		var animator = g.AddComponent<Animator>();
		// Rules are read in pairs (condition, then state name); a repeated condition overwrites
		// the earlier state.
		for (int i = 0; i < rules.Length; i += 2)
			animator.rules[rules[i]] = rules[i + 1];
	}
}
