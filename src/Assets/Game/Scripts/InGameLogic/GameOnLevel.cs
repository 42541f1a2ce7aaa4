/*
 * Runs one level of the game: Start loads the planet, volcano, aiming gizmos, UI references and an
 * enemy template. Each Update then handles pinch zoom, press-drag-release shooting with the
 * current weapon, the HUD, and the win or defeat check. Enemies and bonuses are spawned by
 * coroutines that draw random indices from weighted lists built from the template's chances.
 * Spawned enemies occupy planet points, which EnemyDestroyed returns to the free pools. Bonus
 * weapons added through AddBonus are counted per weapon, and SetWeapon and each shot release read
 * those counts. Pollution rises through HitPlanet and falls each frame, and WinDefeat pauses time
 * and writes results to PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Expects a LineRenderer and an AudioSource on the same GameObject, plus a Canvas with the named
/// panels and scene objects named btnPause, tglGroup, txtLevel and txtLevelValue. Start looks all
/// of these up, so a missing one fails there.
/// </summary>
public class GameOnLevel : MonoBehaviour
{
    #region Singleton

    private static GameOnLevel _instance = null;

    /// <summary>
    /// Returns the cached instance, or else searches the scene for one. If no GameOnLevel exists it
    /// returns null, and every later access repeats the search.
    /// </summary>
    public static GameOnLevel instance
    {
        get
        {
            if (_instance != null) return _instance;

            _instance = FindObjectOfType<GameOnLevel>();
            return _instance;
        }
    }

    #endregion Singleton

    /// <summary>
    /// Static, so it outlives scene reloads. RestartLevel rebuilds it before reloading, and Start
    /// creates a default one only when nothing has set it.
    /// </summary>
    public static LevelScores curLevel;
    public Planet planet;
    public Vulcano vulcano;
    /// <summary>
    /// Child of the spawned volcano: its position is the launch origin and its up vector is the
    /// neutral shot direction that CalcShootingForce rotates.
    /// </summary>
    private Transform shootingPoint;

    public Weapon defaultWeapon, currentWeapon;

    /// <summary>
    /// Distance in screen pixels between the drag anchor and the finger; Start replaces this value
    /// with a third of the screen height.
    /// </summary>
    private float gizmoRadius = 80f;
    /// <summary>
    /// Drag deviation in degrees at which the shot force reaches maxForce; larger deviations are
    /// clamped to it.
    /// </summary>
    public float gizmoMaxAngle = 120f;
    /// <summary>
    /// Shots per second. Aiming may only start once 1/fireRate seconds have passed since the last
    /// release, for example 0.5 s at the value 2.
    /// </summary>
    public float fireRate = 2;

    /// <summary>
    /// Number of preview line vertices, and also the most integration steps PreviewTrajectory
    /// simulates.
    /// </summary>
    private int trajVertCount = 400;
    /// <summary>
    /// Bounds of the impulse magnitude that CalcShootingForce produces.
    /// </summary>
    public float maxForce = 10f;
    public float minForce = 2f;
    /// <summary>
    /// Largest tilt in degrees of the shot direction away from the shooting point's up vector.
    /// </summary>
    public float maxAngle = 20f;

    public GameObject asteroidsAimingGizmo;
    public GameObject earthQuakeAimGizmo;
    public GameObject medKitGizmo;

    /// <summary>
    /// Screen-space anchor of the trajectory drag; the angle between it and the finger decides
    /// force and tilt.
    /// </summary>
    private Vector3 initPosition;

    public Transform groundExplosionPrefab;
    public Transform waterExplosionPrefab;
    public Transform airExplosionPrefab;
    public Transform selfExplosionPrefab;

    private float shotLastTime;
    private LineRenderer trajPreviewLine;

    private bool aiming = false;

    /// <summary>
    /// Most recent trajectory projectile. A new press while it is still alive and has a special
    /// action triggers that action instead of starting a new aim.
    /// </summary>
    private WPrefab_FireBall lastLaunchedFireBall;
    public BonusCarier bonusCarier;
    /// <summary>
    /// Count of each held bonus weapon. An entry exists only while its count is at least 1, and
    /// SetWeapon accepts only weapons with an entry.
    /// </summary>
    private Dictionary<Weapon, int> bonusWeapons;
    /// <summary>
    /// UI toggle of each held bonus weapon, kept in step with bonusWeapons: both are added and
    /// removed together.
    /// </summary>
    private Dictionary<Weapon, Toggle> bonusWeaponsToggles;

    /// <summary>
    /// Overwritten in Start by the planet's x scale and used only by the trajectory preview.
    /// </summary>
    public float gravity = 9.81f;
    public float drag = 0.01f;

    private Vector3 shootResultForce = Vector3.up; // F_result - вектор результуючої сили пострілу (червона стрілка на рисунку визначення початкової точки)
    private Vector3 hardResultForce = Vector3.zero; // Fresult - вектор результуючої сили пострілу без плавного змінювання (рідкий зелений вектор на рисунку)
    private Vector3 mousePosition = Vector3.zero;   // позиція мишки/останього тачу
    public float curForce;  // значення вектора сили пострілу згідно графіку в режимі ведення вогню "рух миші"
    public float curAngle;  // значення кута пострілу згідно графіку в режимі ведення вогню "рух миші"
    /// <summary>
    /// Sign from PointSide telling which side of the shooting point's up axis the finger is on;
    /// Mathf.Sign makes it 1 or -1, never 0.
    /// </summary>
    private float vulcanoAimDirection;
    /// <summary>
    /// Velocity state that SmoothDamp keeps for shootResultForce between frames.
    /// </summary>
    private Vector3 referenceV = Vector3.zero;

    public bool gamePaused;
    private bool gameOver;

    public float polution;
    /// <summary>
    /// Count of spawned enemies. It drives the progress slider and both the win and stop conditions
    /// of enemiesNumber levels.
    /// </summary>
    private int enemiesGenerated;
    private float timeLevelStarted;
    private float curEndlessLevelTime;
    private float prevEndlessLevelTime;

    /// <summary>
    /// Free spawn points by type. A point is taken out of its pool while an enemy stands on it and
    /// goes back through EnemyDestroyed.
    /// </summary>
    private LinkedList<Transform> PlanetPoints_Ground;
    private LinkedList<Transform> PlanetPoints_Water;
    private LinkedList<Enemy> Enemies;
    public EnemiesOnLevelTemplate EGTemplate;
    /// <summary>
    /// Each list holds an index repeated once per percent of chance. Picks read only entries 0 to
    /// 99.
    /// </summary>
    List<int> EnemyIndexesChanced;
    List<int> BonusesIndexesChanced;

    private Text txtPolutionValue;
    private Text txtTime;
    private Text txtPrevTime;
    private EnemiesSlider enemiesSlider;
    private Button btnPause;
    private GameObject gui_pauseWindow, gui_winWindow, gui_defeatWindow, gui_EndlessModeFin;
    private Transform background;
    private Toggle gui_tgl_Sound, gui_tgl_Music;
    private ToggleGroup grp_BonusesTougleGroup;
    public Toggle bonusToggle;
    private bool overUIButton;
    private float refZoomVelocity;
    /// <summary>
    /// Camera orthographic size that Update eases toward, kept within 3.8 to 10.
    /// </summary>
    private float targetZoom;
    private float zoomDelta;
    /// <summary>
    /// True while two fingers touch, and raised by SetWeapon; while set, presses do not start a
    /// shot and any running aim is cancelled.
    /// </summary>
    private bool zooming;

    public AudioClip musicWin, musicDefeat;
    private AudioMgr audioMgr;

    // Use this for initialization
    private void Start()
    {
        // Time.timeScale persists across scene loads, and WinDefeat and Pause leave it at 0, so it
        // is reset here before anything depends on time.
        Pause(false);
        if (curLevel == null) curLevel = new LevelScores();

        trajPreviewLine = GetComponent<LineRenderer>();
        // Sized to trajVertCount so PreviewTrajectory can write every index it uses.
        trajPreviewLine.SetVertexCount(trajVertCount);
        trajPreviewLine.enabled = false;

        planet = FindObjectOfType<Planet>();

        // If the scene already contains a planet, the level index is parsed from its name starting
        // at the eighth character; otherwise the planet prefab for curLevel.index is loaded from
        // Resources.
        if (planet == null)
            planet = Instantiate(Resources.Load<Planet>("Planets/Planet_" + curLevel.index));
        else//DEBUG
            curLevel.index = int.Parse(planet.name.Substring(7));

        planet.transform.position = Vector3.zero;
        // The volcano is placed at the planet's VulcanoPos child and parented to the planet, so it
        // follows the planet's transform.
        vulcano = (Vulcano)Instantiate(Resources.Load<Vulcano>("Vulcano"), planet.transform.Find("VulcanoPos").position, planet.transform.Find("VulcanoPos").rotation);
        vulcano.transform.parent = planet.transform;

        shootingPoint = vulcano.transform.FindChild("ShootingPoint");

        // Bigger planets get stronger gravity in the preview, since the pull is taken from the
        // planet's x scale.
        gravity = planet.transform.localScale.x;

        planet.SetPolution(-10);
        planet.SetPolution(0);

        // The target is computed from the scene's camera size before that size is forced to 3.8,
        // so Update's SmoothDamp animates a zoom out from 3.8 toward it.
        targetZoom = Camera.main.orthographicSize * planet.transform.localScale.x;

        Camera.main.orthographicSize = 3.8f;

        // Each aiming gizmo is spawned once and kept hidden until StartAiming shows it; the
        // earthquake and medkit gizmos take the planet's scale.
        asteroidsAimingGizmo = Instantiate(Resources.Load<GameObject>("Weapons/" + "AsteroidsGizmo"));
        asteroidsAimingGizmo.transform.position = Vector3.zero;
        earthQuakeAimGizmo = Instantiate(Resources.Load<GameObject>("Weapons/" + "EarthQuakeGizmo"));
        earthQuakeAimGizmo.transform.position = Vector3.zero;
        medKitGizmo = Instantiate(Resources.Load<GameObject>("Weapons/" + "MedKitGizmo"));
        medKitGizmo.transform.position = Vector3.zero;

        asteroidsAimingGizmo.SetActive(false);
        earthQuakeAimGizmo.SetActive(false);
        earthQuakeAimGizmo.transform.localScale = planet.transform.localScale;
        medKitGizmo.SetActive(false);
        medKitGizmo.transform.localScale = planet.transform.localScale;

        // The first Canvas found hosts the pause, win, defeat and endless-finish panels, which
        // stay hidden until Pause or WinDefeat shows them.
        Transform canvas = FindObjectOfType<Canvas>().transform;
        gui_pauseWindow = canvas.Find("pnlPause").gameObject;
        gui_winWindow = canvas.Find("pnlWin").gameObject;
        gui_defeatWindow = canvas.Find("pnlDefeat").gameObject;
        gui_EndlessModeFin = canvas.Find("pnlEndlessModeFin").gameObject;

        gui_pauseWindow.SetActive(false);
        gui_winWindow.SetActive(false);
        gui_defeatWindow.SetActive(false);
        gui_EndlessModeFin.SetActive(false);

        // Must run before the HUD setup and the generators, because both branch on
        // EGTemplate.type.
        GetEnemiesOnLevelTemplate();
        if (EGTemplate.type == LevelType.endlessMode)
        {
            GameObject.Find("txtLevelValue").GetComponent<Text>().text = string.Empty;
            GameObject.Find("txtLevel").GetComponent<Text>().text = "endless mode";
        }
        else
            GameObject.Find("txtLevelValue").GetComponent<Text>().text = curLevel.index.ToString()[0] + "-" + int.Parse(curLevel.index.ToString().Substring(1)).ToString("0");
        txtPolutionValue = canvas.Find("img_Polution").GetChild(0).GetComponent<Text>();
        enemiesSlider = canvas.Find("sld_Enemies").GetComponent<EnemiesSlider>();
        txtTime = canvas.Find("txtTime").GetComponent<Text>();
        txtPrevTime = canvas.Find("txtPrevTime").GetComponent<Text>();

        btnPause = GameObject.Find("btnPause").GetComponent<Button>();

        grp_BonusesTougleGroup = GameObject.Find("tglGroup").GetComponent<ToggleGroup>();

        background = GameObject.FindWithTag("Background").transform;
        // The background sprite, the music and the endless best time are all keyed by the first
        // digit of the level index.
        background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Galaxy_" + curLevel.index.ToString()[0] + "_Bgr");

        currentWeapon = defaultWeapon;

        bonusWeapons = new Dictionary<Weapon, int>(5);
        bonusWeaponsToggles = new Dictionary<Weapon, Toggle>(5);

        PrepearEnemyAndBonusGenerator();

        timeLevelStarted = Time.time;
        // Integer division, so on a 1080-pixel-high screen the radius is 360.
        gizmoRadius = Screen.height / 3;

        if (EGTemplate.type == LevelType.endlessMode)
        {
            // Loads the best endless time for this group, then saves the current time every 10
            // seconds through SaveTimeToDisk.
            prevEndlessLevelTime = PlayerPrefs.GetFloat("EndlessLevel_" + curLevel.index.ToString()[0], 0);
            InvokeRepeating("SaveTimeToDisk", 10, 10);
        }

        if (EGTemplate.type == LevelType.endlessMode)
        {
            txtTime.gameObject.SetActive(true);
            txtPrevTime.gameObject.SetActive(true);
            enemiesSlider.gameObject.SetActive(false);
            txtTime.text = FormatTime(Time.time);
            txtPrevTime.text = FormatTime(prevEndlessLevelTime);
        }
        else
        {
            txtTime.gameObject.SetActive(false);
            txtPrevTime.gameObject.SetActive(false);
            enemiesSlider.gameObject.SetActive(true);
            enemiesSlider.SetSlider(0);
        }

        audioMgr = FindObjectOfType<AudioMgr>();

        // The sound and music toggles live under the first child of the pause window; they start
        // from AudioMgr's current state.
        gui_tgl_Sound = gui_pauseWindow.transform.GetChild(0).FindChild("tgl_Sound").GetComponent<Toggle>();
        gui_tgl_Music = gui_pauseWindow.transform.GetChild(0).FindChild("tgl_Music").GetComponent<Toggle>();

        gui_tgl_Sound.isOn = audioMgr.IsSoundOn;
        gui_tgl_Music.isOn = audioMgr.IsMusicOn;

        audioMgr.PlayMusic(Resources.Load<AudioClip>("music_g_" + curLevel.index.ToString()[0]));

        // The first tutorial appears only while the NotFirstStart key is absent, one second after
        // start; ShowTutorial then sets the key.
        if (!PlayerPrefs.HasKey("NotFirstStart"))
            Invoke("ShowTutorial", 1);
    }

    /// <summary>
    /// Parameterless overload, so that Invoke can call it by name.
    /// </summary>
    private void ShowTutorial()
    {
        ShowTutorial(string.Empty);
    }
    public static void VDebug(string message)
    {
    }

    /// <summary>
    /// Pauses the game and spawns a tutorial prefab from Resources, stretched over the canvas. With
    /// no bonus name it loads Tutorial_1 and sets NotFirstStart. Otherwise the prefab name is
    /// "Tutorial_" plus the bonus name from its eighth character on, and the bonus name is stored
    /// as its own PlayerPrefs key. A bonus name shorter than seven characters makes Substring
    /// throw.
    /// </summary>
    public void ShowTutorial(string bonusName = "")
    {
        Pause(true);
        string tutorialName = string.Empty;
        if (bonusName == string.Empty)
            tutorialName = "Tutorial_1";
        else
            tutorialName = "Tutorial_" + bonusName.Substring(7);
        VDebug("Showing tutorial for:" + tutorialName);
        var window = Instantiate(Resources.Load<Transform>(tutorialName));
        // Parenting it beside the defeat window puts it under the canvas; the scale and zero
        // offsets then make it fill the canvas.
        window.SetParent(gui_defeatWindow.transform.parent);
        window.localScale = Vector3.one;
        window.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        window.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        window.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        if (bonusName == string.Empty)
            PlayerPrefs.SetString("NotFirstStart", "true");
        else
            PlayerPrefs.SetString(bonusName, bonusName);
    }

    /// <summary>
    /// Writes only when the current run beats the best time loaded in Start. prevEndlessLevelTime
    /// is not updated here, so every save compares against that starting value.
    /// </summary>
    private void SaveTimeToDisk()
    {
        if (curEndlessLevelTime > prevEndlessLevelTime)
            PlayerPrefs.SetFloat("EndlessLevel_" + curLevel.index.ToString()[0], curEndlessLevelTime);
    }

    public void toggleSound()
    {
        audioMgr.ToggleSound(gui_tgl_Sound.isOn);
    }

    public void toggleMusic()
    {
        audioMgr.ToggleMusic(gui_tgl_Music.isOn);
    }

    /// <summary>
    /// Shows the aiming aid for the current weapon's aiming type. Each branch here has a matching
    /// branch in StopAiming that hides it again.
    /// </summary>
    void StartAiming()
    {
        aiming = true;

        if (currentWeapon.aimingType == AimingType.trajectory)
        {
            // Places the anchor gizmoRadius pixels from the finger, against the shooting point's
            // direction from the planet centre, so the drag starts at zero angle. For example,
            // with the point straight above the centre, the finger at (500,300) and a radius of
            // 360, the anchor lands at (500,-60).
            initPosition = Input.mousePosition - shootingPoint.position.normalized * gizmoRadius;
            initPosition.z = 0;

            trajPreviewLine.enabled = true;
            vulcano.Aim(vulcanoAimDirection);
        }
        else if (currentWeapon.aimingType == AimingType.asteroids)
        {
            mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = 0;
            asteroidsAimingGizmo.SetActive(true);
            // The asteroid gizmo sits on a circle of radius planet.radius + 1.4 in the direction
            // of the touch.
            asteroidsAimingGizmo.transform.position = mousePosition.normalized * (planet.radius + 1.4f);
            asteroidsAimingGizmo.transform.rotation = Quaternion.LookRotation(-mousePosition);
        }
        else if (currentWeapon.aimingType == AimingType.earthQuake)
        {
            earthQuakeAimGizmo.SetActive(true);
            vulcano.Aim(3);
        }
        else if (currentWeapon.aimingType == AimingType.medKit)
        {
            medKitGizmo.SetActive(true);
            vulcano.Aim(3);
        }
    }

    /// <summary>
    /// Hides the aid shown by StartAiming and returns the volcano to idle. It does not fire; the
    /// release branch in Update fires after calling this.
    /// </summary>
    void StopAiming()
    {
        aiming = false;

        if (currentWeapon.aimingType == AimingType.trajectory)
        {
            trajPreviewLine.enabled = false;
            vulcano.Idle();
        }
        else if (currentWeapon.aimingType == AimingType.asteroids)
        {
            asteroidsAimingGizmo.SetActive(false);
            vulcano.Idle();
        }
        else if (currentWeapon.aimingType == AimingType.earthQuake)
        {
            vulcano.Idle();
            earthQuakeAimGizmo.SetActive(false);
        }
        else if (currentWeapon.aimingType == AimingType.medKit)
        {
            vulcano.Idle();
            medKitGizmo.SetActive(false);
        }
    }

    /// <summary>
    /// Runs every frame while aiming. Trajectory aiming recomputes the force, redraws the preview
    /// and turns the volcano, and asteroid aiming moves its gizmo after the finger.
    /// </summary>
    void Aiming()
    {
        if (currentWeapon.aimingType == AimingType.trajectory)
        {
            CalcShootingForce();
            PreviewTrajectory();
            vulcano.SetAimDirection(vulcanoAimDirection);
        }
        else if (currentWeapon.aimingType == AimingType.asteroids)
        {
            mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.z = 0;
            asteroidsAimingGizmo.transform.position = mousePosition.normalized * (planet.radius + 1.4f);
            asteroidsAimingGizmo.transform.rotation = Quaternion.LookRotation(Vector3.forward, mousePosition);
        }
        // A pinch during aiming cancels the shot: StopAiming clears aiming, so the release fires
        // nothing, and both force vectors are zeroed.
        if (zooming)
        {
            StopAiming();
            hardResultForce = shootResultForce = Vector3.zero;
        }
    }

    /// <summary>
    /// Raises the zooming flag, which blocks starting a shot until Update's zoom step clears it.
    /// Choosing the weapon already selected returns to the default weapon. A weapon without a
    /// bonusWeapons entry, including the default one, leaves the selection unchanged.
    /// </summary>
    public void SetWeapon(Weapon weapon)
    {
        zooming = true;
        if (bonusWeapons.ContainsKey(weapon))
        {
            if (weapon == currentWeapon)
                currentWeapon = defaultWeapon;
            else
                currentWeapon = weapon;
        }
    }

    /// <summary>
    /// True when the pointer is inside the pause button or the bonus toggle group, tested with
    /// Camera.main, so taps on these controls do not start a shot.
    /// </summary>
    bool checkButtons()
    {
        overUIButton = RectTransformUtility.RectangleContainsScreenPoint(btnPause.GetComponent<RectTransform>(), Input.mousePosition, Camera.main)
            || RectTransformUtility.RectangleContainsScreenPoint(grp_BonusesTougleGroup.GetComponent<RectTransform>(), Input.mousePosition, Camera.main);
        return overUIButton;
    }

    /// <summary>
    /// The order matters: zoom first, so a new pinch sets zooming before the press and aim checks.
    /// The shot is released before the HUD update. Defeat is checked before win, and regeneration
    /// runs last.
    /// </summary>
    void Update()
    {
        if (gamePaused || gameOver)
            return;

        #region zooming

        // Pinching the fingers closer makes zoomDelta positive, which raises the orthographic size
        // and zooms out. It is scaled by screen height, so fingers moving 108 px closer on a 1080
        // px screen add 1.0.
        if (Input.touchCount == 2)
        {
            zooming = true;
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
            zoomDelta = ((prevTouchDeltaMag - touchDeltaMag) * 10) / Screen.height;
        }
        else
        {
            zoomDelta = 0;
            zooming = false;
        }
        targetZoom = targetZoom + zoomDelta;
        targetZoom = Mathf.Clamp(targetZoom, 3.8f, 10);
        // Eases toward the target only while they differ. The background scale grows linearly with
        // the camera size.
        if (Mathf.Abs(targetZoom - Camera.main.orthographicSize) > 0.0001f)
        {
            Camera.main.orthographicSize = Mathf.SmoothDamp(Camera.main.orthographicSize, targetZoom, ref refZoomVelocity, 0.2f);
            float bgrScale = Camera.main.orthographicSize * 0.17741936f + 0.22580642f;
            background.localScale = new Vector3(bgrScale, bgrScale, bgrScale);
        }

        #endregion zooming

        // Shooting
        if (Input.GetMouseButtonDown(0) && !checkButtons() && !zooming)
        {
            // Consumes the projectile reference, so its special action can fire only once; the
            // next press aims normally.
            if (lastLaunchedFireBall != null && lastLaunchedFireBall.hasSpecialAction)
            {
                lastLaunchedFireBall.SpecialAction();
                lastLaunchedFireBall = null;
            }
            else
            {
                if (Time.time - shotLastTime > 1 / fireRate)
                {
                    StartAiming();
                }
            }
        }

        if (aiming)
            Aiming();

        if (Input.GetMouseButtonUp(0) && aiming == true)
        {
            StopAiming();

            if (currentWeapon.aimingType == AimingType.trajectory)
            {
                // Spawns the projectile facing the smoothed force and applies that force as a
                // single impulse. The force is then zeroed so the next aim smooths up from zero.
                Rigidbody2D fireBall = ((Transform)Instantiate(currentWeapon.actionPrefab, shootingPoint.position, Quaternion.LookRotation(Vector3.forward, shootResultForce))).GetComponent<Rigidbody2D>();
                lastLaunchedFireBall = fireBall.GetComponent<WPrefab_FireBall>();
                fireBall.AddForce(shootResultForce, ForceMode2D.Impulse);
                shootResultForce = Vector3.zero;
                vulcano.Shoot();
            }
            else if (currentWeapon.aimingType == AimingType.asteroids)
            {
                // Asteroids spawn 10 units from the planet centre in the direction of the last
                // touch.
                Instantiate(currentWeapon.actionPrefab, mousePosition.normalized * 10, Quaternion.identity);
            }
            else if (currentWeapon.aimingType == AimingType.earthQuake)
            {
                Instantiate(currentWeapon.actionPrefab, Vector3.zero, Quaternion.identity);
                vulcano.Shoot();
            }
            else if (currentWeapon.aimingType == AimingType.medKit)
            {
                Instantiate(currentWeapon.actionPrefab, Vector3.zero, Quaternion.identity);
            }

            // Firing a bonus weapon uses one charge. At 0 its entry and toggle are removed and the
            // toggle plays "destroy". At 1 the count label is cleared, and otherwise it shows
            // "xN", so a count of 3 becomes "x2".
            if (currentWeapon != defaultWeapon)
            {
                bonusWeaponsToggles[currentWeapon].isOn = false;
                bonusWeapons[currentWeapon]--;
                if (bonusWeapons[currentWeapon] == 0)
                {
                    bonusWeapons.Remove(currentWeapon);
                    bonusWeaponsToggles[currentWeapon].GetComponent<Animator>().SetTrigger("destroy");
                    bonusWeaponsToggles.Remove(currentWeapon);
                }
                else if (bonusWeapons[currentWeapon] == 1)
                    bonusWeaponsToggles[currentWeapon].GetComponentInChildren<Text>().text = string.Empty;
                else
                    bonusWeaponsToggles[currentWeapon].GetComponentInChildren<Text>().text = "x" + bonusWeapons[currentWeapon];
                currentWeapon = defaultWeapon;
            }

            shotLastTime = Time.time;
        }

        txtPolutionValue.text = Mathf.Floor(polution) + "%";
        if (EGTemplate.type == LevelType.enemiesNumber)
            enemiesSlider.SetSlider(enemiesGenerated * 1.0f / EGTemplate.numOfEnemiesOnLevel);
        else if (EGTemplate.type == LevelType.time)
            enemiesSlider.SetSlider((Time.time - timeLevelStarted) / EGTemplate.timeOnLevel);
        else//endless mode
        {
            // Endless mode measures time since the level loaded, and the same value is saved as
            // the best time.
            curEndlessLevelTime = Time.timeSinceLevelLoad;
            txtTime.text = FormatTime(curEndlessLevelTime);
        }
        // Checked before the win conditions, so pollution reaching 100 in the same frame the last
        // enemy dies counts as a defeat.
        if (polution >= 100)
        {
            WinDefeat(false);
            return;
        }
        if (EGTemplate.type == LevelType.enemiesNumber)
        {
            // An enemies-number level is won only when every planned enemy has spawned and none is
            // left alive.
            if (Enemies.Count == 0 && enemiesGenerated >= EGTemplate.numOfEnemiesOnLevel)
            {
                WinDefeat(true);
                return;
            }
        }
        else if (EGTemplate.type == LevelType.time)
        {
            if (Time.time - timeLevelStarted >= EGTemplate.timeOnLevel)
            {
                WinDefeat(true);
                return;
            }
        }
        // The planet regenerates at the template's speed per second, never below 0, and the value
        // is pushed to the planet every frame.
        polution = Mathf.Max(0, polution - (EGTemplate.planetRegenerationSpeed * Time.deltaTime));
        planet.SetPolution(polution);
    }

    /// <summary>
    /// Sign of the 2D cross product of (p1-p0) and (p2-p0): 1 when p2 lies left of the line from p0
    /// to p1 or on it, and -1 when it lies right. For example, p0 (0,0), p1 (0,1) and p2 (1,0) give
    /// -1.
    /// </summary>
    public static float PointSide(Vector3 p0, Vector3 p1, Vector3 p2)
    {
        return Mathf.Sign((p1.x - p0.x) * (p2.y - p0.y) - (p2.x - p0.x) * (p1.y - p0.y));
    }

    /// <summary>
    /// Evaluates the straight line through (xMin,yMin) and (xMax,yMax) at curX; for example, the
    /// line through (0,2) and (10,12) gives 7 at 5. Equal xMin and xMax give an infinite slope.
    /// </summary>
    float FatX(float curX, float xMin, float xMax, float yMin, float yMax)
    {
        // Обчислюємо кут нахилу прямої
        float a = (yMax - yMin) / (xMax - xMin);
        // Обчислюємо усунення прямої по осі ординат
        float b = yMin - (a * xMin);
        // Повертаємо значення координати y
        return a * curX + b;
    }

    /// <summary>
    /// SmoothDamp velocity state for initPosition between frames.
    /// </summary>
    private Vector3 refSpeed2;

    /// <summary>
    /// Turns the drag into a shot vector. It reads the first touch, measures its angle and side
    /// against the shooting point's up axis from the anchor, and drags the anchor after the finger.
    /// It then maps the angle to a force and a tilt, and eases shootResultForce toward the new
    /// target over about 0.12 s.
    /// </summary>
    void CalcShootingForce()
    {
        mousePosition = Input.GetTouch(0).position;
        mousePosition.z = 0;
        Vector3 shootingPointUpVector = shootingPoint.up;
        float mouseSide = vulcanoAimDirection = -PointSide(initPosition, initPosition + shootingPointUpVector, mousePosition);
        float mouseAngle = Vector3.Angle(shootingPointUpVector, mousePosition - initPosition);

        // Lerp clamps its parameter, so any angle at or beyond gizmoMaxAngle gives 1; for example
        // 60 of 120 degrees gives 0.5.
        float AngleConv = Mathf.Lerp(0, 1, mouseAngle / gizmoMaxAngle);

        if (mouseAngle > gizmoMaxAngle)
            mouseAngle = gizmoMaxAngle;

        // Moves the anchor toward the point gizmoRadius behind the finger at the clamped angle.
        // Dragging past the maximum therefore pulls the anchor along instead of raising the angle.
        initPosition = Vector3.SmoothDamp(initPosition, mousePosition - Quaternion.Euler(0, 0, -mouseAngle * mouseSide) * (shootingPointUpVector * gizmoRadius), ref refSpeed2, 0.2f);

        // Sine easing from minForce to maxForce. With the defaults, a factor of 0.5 gives sin 45°
        // × 8 + 2, about 7.66.
        curForce = Mathf.Sin(AngleConv * 90 * Mathf.Deg2Rad) * (maxForce - minForce) + minForce;
        // Doubling the factor makes the tilt reach maxAngle at half of gizmoMaxAngle. The sign is
        // the opposite of the finger's side.
        curAngle = Mathf.Lerp(0, maxAngle, AngleConv * 2) * -mouseSide;

        hardResultForce = Quaternion.Euler(0, 0, curAngle) * (shootingPointUpVector) * curForce;
        shootResultForce = Vector3.SmoothDamp(shootResultForce, hardResultForce, ref referenceV, 0.12f);
    }

    /// <summary>
    /// Simulates the shot with Euler steps of fixedDeltaTime. Each step pulls toward the planet
    /// centre by gravity × 100 / r² and removes drag × velocity. The loop stops on entering the
    /// planet radius less 0.05, or after trajVertCount steps. For example, r = 5 with gravity 1
    /// gives a pull of 4 per second.
    /// </summary>
    void PreviewTrajectory()
    {
        Vector3 curPos = shootingPoint.position;
        Vector3 resultForce = shootResultForce;
        int progress;
        for (progress = 0; curPos.magnitude > planet.radius - 0.05f && progress < trajVertCount; progress++)
        {
            Vector3 gravityPoint = -curPos.normalized * gravity * 100 / (curPos).sqrMagnitude;
            trajPreviewLine.SetPosition(progress, curPos);

            float deltaTime = Time.fixedDeltaTime;

            resultForce = resultForce + gravityPoint * deltaTime - resultForce * drag * deltaTime;
            curPos += resultForce * deltaTime;
        }
        // Unused vertices repeat the last point, so the line ends there instead of running on to
        // positions left from an earlier frame.
        for (int i = progress; i < trajVertCount; i++)
            trajPreviewLine.SetPosition(i, curPos);
    }

    /// <summary>
    /// Builds the weighted enemy index list and the free planet point pools, then starts the enemy
    /// coroutine. The bonus list and coroutine are set up only when the template has bonus weapons.
    /// With chances {70, 30}, the list holds 70 zeros then 30 ones. The debug loop reads entries 0
    /// to 99, so the enemy chances must add up to at least 100.
    /// </summary>
    private void PrepearEnemyAndBonusGenerator()
    {
        VDebug("Prepearing enemy and bonus generator...");
        EnemyIndexesChanced = new List<int>(100);

        for (int i = 0; i < EGTemplate.EnemyTypes.Count; i++)
            for (int j = 0; j < EGTemplate.EnemyChances[i]; j++)
                EnemyIndexesChanced.Add(i);
        string temp = string.Empty;
        for (int i = 0; i < 100; i++)
            temp += EnemyIndexesChanced[i].ToString();
        VDebug("EnemyIndexesChanced:\n" + temp + "!");
        Enemies = new LinkedList<Enemy>();
        PlanetPoints_Ground = new LinkedList<Transform>();
        PlanetPoints_Water = new LinkedList<Transform>();
        // Only ground and water points are collected; points of any other type are never used for
        // spawning.
        foreach (var item in planet.transform.Find("PlanetPoints").GetComponentsInChildren<PlanetPoint>())
        {
            if (item.pointType == EnemyType.ground)
                PlanetPoints_Ground.AddLast(item.transform);
            else if (item.pointType == EnemyType.water)
                PlanetPoints_Water.AddLast(item.transform);
        }
        VDebug("Planet points ground count: " + PlanetPoints_Ground.Count);
        VDebug("Planet points water count: " + PlanetPoints_Water.Count);

        StartCoroutine(GenerateEnemy());

        if (EGTemplate.BonusWeapons.Count != 0)
        {
            BonusesIndexesChanced = new List<int>(100);

            for (int i = 0; i < EGTemplate.BonusWeapons.Count; i++)
                for (int j = 0; j < EGTemplate.BonusesChances[i]; j++)
                    BonusesIndexesChanced.Add(i);
            StartCoroutine(GenerateBonus());
        }
    }

    /// <summary>
    /// After a 2 s wait, each cycle picks a weighted enemy type and takes a random free point from
    /// the matching pool. It spawns the enemy there, then waits the template's delay for the new
    /// count. If no point is free it retries next frame. Enemies-number and time levels stop after
    /// their limit; endless mode never stops on its own.
    /// </summary>
    private IEnumerator GenerateEnemy()
    {
        yield return new WaitForSeconds(2);
        while (true)
        {
            int rndIndex = EnemyIndexesChanced[Random.Range(0, 100)];
            Transform tmPlanetPoint = null;
            VDebug(string.Format("Genereating enemy: ind:{0}; type:{1}", enemiesGenerated, EGTemplate.EnemyTypes[rndIndex].type.ToString()));
            if (EGTemplate.EnemyTypes[rndIndex].type == EnemyType.ground && PlanetPoints_Ground.Count != 0)
            {
                int rndIndex2 = Random.Range(0, PlanetPoints_Ground.Count);

                tmPlanetPoint = PlanetPoints_Ground.ElementAt(rndIndex2);
                PlanetPoints_Ground.Remove(tmPlanetPoint);
            }
            else if (EGTemplate.EnemyTypes[rndIndex].type == EnemyType.water && PlanetPoints_Water.Count != 0)
            {
                int rndIndex2 = Random.Range(0, PlanetPoints_Water.Count);
                tmPlanetPoint = PlanetPoints_Water.ElementAt(rndIndex2);
                PlanetPoints_Water.Remove(tmPlanetPoint);
            }
            else if (EGTemplate.EnemyTypes[rndIndex].type == EnemyType.flying && (PlanetPoints_Water.Count + PlanetPoints_Ground.Count) != 0)
            {
                // Flying enemies draw from both pools as one range: with 3 ground and 2 water
                // points, 0 to 2 pick ground and 3 to 4 pick water points 0 to 1.
                int rndIndex2 = Random.Range(0, PlanetPoints_Ground.Count + PlanetPoints_Water.Count);
                if (rndIndex2 < PlanetPoints_Ground.Count)
                {
                    tmPlanetPoint = PlanetPoints_Ground.ElementAt(rndIndex2);
                    PlanetPoints_Ground.Remove(tmPlanetPoint);
                }
                else
                {
                    tmPlanetPoint = PlanetPoints_Water.ElementAt(rndIndex2 - PlanetPoints_Ground.Count);
                    PlanetPoints_Water.Remove(tmPlanetPoint);
                }
            }

            if (tmPlanetPoint != null)
            {
                // Parented to the planet and tied to its point, so EnemyDestroyed can free the
                // point later.
                Enemy newEnemy = (Enemy)Instantiate(EGTemplate.EnemyTypes[rndIndex], tmPlanetPoint.position, tmPlanetPoint.rotation);
                newEnemy.damage = EGTemplate.enemyDamage;
                newEnemy.transform.parent = planet.transform;
                newEnemy.planetPoint = tmPlanetPoint;
                Enemies.AddLast(newEnemy);
                enemiesGenerated++;
                float enGenDelay = EGTemplate.GetEnemyDelay(enemiesGenerated);
                VDebug("Delay for to generate next enemy (#" + enemiesGenerated + ") is:" + enGenDelay);
                yield return new WaitForSeconds(enGenDelay);
            }
            else
            {
                VDebug("No points were found. Skipping to next cycle.");
                yield return null;
            }

            if (EGTemplate.type == LevelType.enemiesNumber)
            {
                if (enemiesGenerated >= EGTemplate.numOfEnemiesOnLevel) //for level type "numberOfEnemies"
                    break;
            }
            else if (EGTemplate.type == LevelType.time)
            {
                if (Time.time - timeLevelStarted > EGTemplate.timeOnLevel) //for level type "time"
                    break;
            }
        }
    }

    /// <summary>
    /// Waits 2 s, then repeats until the coroutines are stopped. Each loop computes a delay from
    /// the template equation, waits, and launches a bonus carrier holding a weighted random bonus
    /// weapon.
    /// </summary>
    private IEnumerator GenerateBonus()
    {
        yield return new WaitForSeconds(2);
        while (true)
        {
            // Every "time" in the equation becomes the elapsed level seconds, formatted with the
            // invariant culture so the decimal point is always a dot before parsing.
            float bonDelay = EquationParser.parseMathString(EGTemplate.bonusGenDelayEqn.Replace("time", (Time.time - timeLevelStarted).ToString(System.Globalization.CultureInfo.InvariantCulture)));
            VDebug("Delay before next bonus: " + bonDelay);
            yield return new WaitForSeconds(bonDelay);
            int rndIndex = BonusesIndexesChanced[Random.Range(0, 100)];

            // The carrier starts on a circle of radius 15 and receives an impulse of 12 toward a
            // random point on a circle of half the planet radius.
            var tempPos1 = (Vector3)(Random.insideUnitCircle.normalized * 15);
            var tempPos2 = (Vector3)(Random.insideUnitCircle.normalized * (planet.radius / 2));

            BonusCarier newBonus = (BonusCarier)Instantiate(bonusCarier, tempPos1, Quaternion.LookRotation(tempPos1 - tempPos2));
            newBonus.GetComponent<Rigidbody2D>().AddForce((tempPos1 - tempPos2).normalized * -12, ForceMode2D.Impulse);

            newBonus.weapon = EGTemplate.BonusWeapons[rndIndex];
        }
    }

    /// <summary>
    /// Adds the bonus to the bgottonBar. If bonus exists, then increment his number
    /// </summary>
    /// <param name="bonusWeapon">Bonus prefab</param>
    public Toggle AddBonus(Weapon bonusWeapon)
    {
        // A new weapon gets a toggle with the weapon's sprite and a count of 1, which shows no
        // label. It is placed 60 units below the previous one by the number of distinct weapons
        // held: -30 for the first and -90 for the second. Repeat pickups raise the count, show
        // "xN" and play "addBonus". Both paths return the weapon's toggle.
        if (!bonusWeapons.ContainsKey(bonusWeapon))
        {
            Toggle newToggle = Instantiate(bonusToggle);
            newToggle.GetComponent<RectTransform>().SetParent(grp_BonusesTougleGroup.transform);
            newToggle.GetComponent<RectTransform>().localScale = Vector3.one;
            newToggle.group = grp_BonusesTougleGroup;
            newToggle.transform.FindChild("Background").GetComponent<Image>().sprite = bonusWeapon.GetComponent<SpriteRenderer>().sprite;
            newToggle.GetComponent<Bonus_UIToggle>().weapon = bonusWeapon;

            newToggle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -30 - (60 * bonusWeapons.Count));

            bonusWeapons.Add(bonusWeapon, 1);
            bonusWeaponsToggles.Add(bonusWeapon, newToggle);

            return newToggle;
        }
        else
        {
            bonusWeapons[bonusWeapon]++;
            bonusWeaponsToggles[bonusWeapon].GetComponentInChildren<Text>().text = "x" + bonusWeapons[bonusWeapon];
            bonusWeaponsToggles[bonusWeapon].GetComponent<Animator>().SetTrigger("addBonus");
        }
        return bonusWeaponsToggles[bonusWeapon];
    }

    /// <summary>
    /// Returns the enemy's point to its pool, with every non-ground point going to the water pool.
    /// Clearing the reference means a second call cannot add the same point twice. Removing the
    /// enemy from Enemies also feeds the enemies-number win check.
    /// </summary>
    public void EnemyDestroyed(Enemy enemy)
    {
        if (enemy == null) return;
        if (enemy.planetPoint != null)
        {
            if (enemy.planetPoint.GetComponent<PlanetPoint>().pointType == EnemyType.ground)
                PlanetPoints_Ground.AddLast(enemy.planetPoint);
            else
                PlanetPoints_Water.AddLast(enemy.planetPoint);
            enemy.planetPoint = null;
        }
        Enemies.Remove(enemy);
    }

    public void HitPlanet(float damage)
    {
        // Capped at 100, which makes the next Update declare defeat.
        polution = Mathf.Min(polution + damage, 100);
    }

    /// <summary>
    /// For i from length down to 2, swaps element i-1 with an element at a random index in [0,
    /// length). A length of 0 means the whole list.
    /// </summary>
    private void RandomizeArray<T>(List<T> array, int length = 0)
    {
        if (length == 0)
            length = array.Count;
        for (int i = length; i > 1; i--)
        {
            int j = Random.Range(0, length);
            T tmp1 = array[j];
            array[j] = array[i - 1];
            array[i - 1] = tmp1;
        }
    }

    /// <summary>
    /// A time scale of 0 halts physics and WaitForSeconds in the coroutines, and
    /// AudioListener.pause silences every source not marked to ignore it. Update returns early
    /// while gamePaused is set.
    /// </summary>
    public void Pause(bool pause = true)
    {
        if (pause)
        {
            AudioListener.pause = true;
            gamePaused = true;
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
            AudioListener.pause = false;
            gamePaused = false;
        }
    }

    /// <summary>
    /// Pauses the game and plays the win or defeat clip on this object's AudioSource, which ignores
    /// the listener pause. On a win it shows stars and saves level progress; on a defeat it shows
    /// the matching panel, and endless mode saves its time. It ends by sending an analytics event.
    /// </summary>
    public void WinDefeat(bool win)
    {
        Pause();
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().loop = false;
        audioMgr.StopMusic();

        if (win)
        {
            GetComponent<AudioSource>().ignoreListenerPause = true;
            GetComponent<AudioSource>().clip = musicWin;
            GetComponent<AudioSource>().Play();

            //Scores part
            int stars = 0;
            // Stars are earned by pollution below 61, 41 and 21, so a pollution of 35 earns 2. The
            // count is stored only when it beats the saved one.
            if (polution < 61)
            {
                gui_winWindow.transform.GetChild(0).FindChild("star_1").gameObject.SetActive(true);
                stars = 1;
            }
            if (polution < 41)
            {
                gui_winWindow.transform.GetChild(0).FindChild("star_2").gameObject.SetActive(true);
                stars = 2;
            }
            if (polution < 21)
            {
                gui_winWindow.transform.GetChild(0).FindChild("star_3").gameObject.SetActive(true);
                stars = 3;
            }
            if (stars > curLevel.stars)
                PlayerPrefs.SetInt("level_" + curLevel.index + "_stars", stars);
            int scores = 0;
            if (scores > curLevel.points)
                PlayerPrefs.SetInt("level_" + curLevel.index + "_scores", scores);
            // Every win unlocks the next index, for example level_106_locked for index 105.
            PlayerPrefs.SetString("level_" + (curLevel.index + 1) + "_locked", "false");
            PlayerPrefs.Save();
            gui_winWindow.SetActive(true);
            gui_winWindow.GetComponent<Animator>().SetInteger("Stars", stars);
        }
        else
        {
            GetComponent<AudioSource>().ignoreListenerPause = true;
            GetComponent<AudioSource>().clip = musicDefeat;
            GetComponent<AudioSource>().Play();

            if (EGTemplate.type == LevelType.endlessMode)
            {
                SaveTimeToDisk();
                gui_EndlessModeFin.transform.GetChild(0).Find("Time").GetComponent<Text>().text = FormatTime(curEndlessLevelTime);
                gui_EndlessModeFin.transform.GetChild(0).Find("PrevTime").GetComponent<Text>().text = "The best result:" + FormatTime(prevEndlessLevelTime);
                gui_EndlessModeFin.SetActive(true);
            }
            else
                gui_defeatWindow.SetActive(true);
        }

        // The analytics value is the rounded endless time or pollution, and the custom metric is 1
        // for a win and 2 for a defeat. Any exception is swallowed, so the end screen stays up.
        try
        {
            EventHitBuilder eh = new EventHitBuilder();
            eh.SetEventCategory("Level_" + curLevel.index).SetEventAction(win ? "WIN" : "DEFEAT").SetEventValue(EGTemplate.type == LevelType.endlessMode ? Mathf.RoundToInt(curEndlessLevelTime) : Mathf.RoundToInt(polution)).SetCustomMetric(win ? 1 : 2, "1");
            GoogleAnalyticsV3.instance.LogEvent(eh);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Formats as hours, then zero-padded minutes and seconds, with unpadded hours; for example
    /// 3725.9 becomes "1:02:05".
    /// </summary>
    public static string FormatTime(float time)
    {
        int intTime = Mathf.FloorToInt(time);
        return intTime / 3600 + ":" + (intTime / 60 % 60).ToString("00") + ":" + (intTime % 60).ToString("00");
    }

    /// <summary>
    /// Stops the generators and, outside endless mode, rebuilds curLevel from the saved stars and
    /// scores so the reloaded level starts from the stored results. Start's Pause(false) then
    /// restores the time scale.
    /// </summary>
    public void RestartLevel()
    {
        StopAllCoroutines();
        if (EGTemplate.type == LevelType.endlessMode)
            SaveTimeToDisk();
        else
        {
            int stars = PlayerPrefs.GetInt("level_" + curLevel.index + "_stars", 0);
            int scores = PlayerPrefs.GetInt("level_" + curLevel.index + "_scores", 0);
            curLevel = new LevelScores(curLevel.index, false, stars, scores);
        }
        audioMgr.StopMusic();
        VulcanoMenu.ShowLoadingScreen();
        Application.LoadLevel("GameOnLevel");
    }

    /// <summary>
    /// Stops the generators, saves the endless time when needed and loads the menu scene.
    /// </summary>
    public void ExitLevel()
    {
        StopAllCoroutines();
        if (EGTemplate.type == LevelType.endlessMode)
            SaveTimeToDisk();

        audioMgr.StopMusic();
        VulcanoMenu.ShowLoadingScreen();
        Application.LoadLevel("Menu");
    }

    private void GetEnemiesOnLevelTemplate()
    {
        // Picks a random template among those whose minLevel to maxLevel range includes the level
        // index. At least one must match, or indexing the empty result throws.
        var pool = Resources.Load<EnemiesOnLevelTemplates>("EnemiesOnLevelTemplates").Templates;
        var searchResult = new List<EnemiesOnLevelTemplate>();
        foreach (var item in pool)
        {
            if (item.minLevel <= curLevel.index && item.maxLevel >= curLevel.index)
                searchResult.Add(item);
        }
        EGTemplate = searchResult[Random.Range(0, searchResult.Count)];
    }

    /// <summary>
    /// When the application is paused, the pause button is clicked through code, so the pause
    /// window flow runs as if the player had pressed it.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
            btnPause.onClick.Invoke();
    }
}
