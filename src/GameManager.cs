using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the game. Menu side: the weapons and stages tables, the saved choices, page changes and the
/// portal links. Level side: the level's start and flyover, the gameplay session with its timers,
/// mouse and keys, bullet time, combo and alerts, the boss, pause and the end of the mission.
/// Level events are sent by name to every active object, so this class defines none of them.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum Difficulty
	{
		EASY,
		MEDIUM,
		HARD
	}

	public enum GameStates
	{
		Menu,
		Slideshow,
		Playing,
		Paused,
		BossScene,
		GameOver
	}

	public enum GameOverTypes
	{
		OUT_OF_TIME,
		DISCOVERED,
		COMPLETED_NO_BOSS,
		COMPLETED
	}

	public const int HEADSHOT_KILL_POINTS = 500;
	public const int BODY_KILL_POINTS = 250;
	public const int BOSS_KILL_POINTS = 1000;
	public const int BOSS_HEADSHOT_KILL_POINTS = 2000;
	public const int HIDE_BODY_POINTS = 300;
	public const int NO_TRACE_KILL_POINTS = 400;

	const int MAX_COMBO = 5;
	const float COMBO_TIME = 5.0f;
	const float BULLET_TIME_SLOWDOWN = 0.25f;
	// A full bar lasts five seconds of bullet time.
	const float BULLET_TIME_DRAIN = 20.0f;

	public static GameManager Instance = null;

	public static Dictionary<string, WeaponData> Weapons = new Dictionary<string, WeaponData>
	{
		{ "WEAPON1", new WeaponData { WeaponID = 0, AmmoClip = 1, StatAmmo = 5, ReloadTime = 2.5f, ShootSpeed = 1.2f, Damage = 1.5f, Recoil = 2.0f, StatDamage = 7, StatStability = 8, StatReload = 4, ShotSound = "shot_weapon1" } },
		{ "WEAPON2", new WeaponData { WeaponID = 1, AmmoClip = 2, StatAmmo = 8, ReloadTime = 2.0f, ShootSpeed = 0.6f, Damage = 1.2f, Recoil = 1.5f, StatDamage = 6, StatStability = 6, StatReload = 6, ShotSound = "shot_weapon2" } },
		{ "WEAPON3", new WeaponData { WeaponID = 2, AmmoClip = 3, StatAmmo = 20, ReloadTime = 1.5f, ShootSpeed = 0.12f, Damage = 0.6f, Recoil = 0.8f, StatDamage = 3, StatStability = 4, StatReload = 8, ShotSound = "shot_weapon3" } },
		{ "WEAPON4", new WeaponData { WeaponID = 3, AmmoClip = 4, StatAmmo = 10, ReloadTime = 3.0f, ShootSpeed = 1.5f, Damage = 2.5f, Recoil = 3.0f, StatDamage = 10, StatStability = 5, StatReload = 3, ShotSound = "shot_weapon4" } }
	};

	// StageName holds the level that LoadStage loads.
	public static Dictionary<string, StageData> Stages = new Dictionary<string, StageData>
	{
		{ "STAGE1", new StageData { StageName = "russian_harbour", StageIndex = 0, MinRotationY = -60, MaxRotationY = 60, MinRotationX = -30, MaxRotationX = 30, StageTimeEasy = 300, StageTimeMedium = 240, StageTimeHard = 180, BossTime = 60, AmbientSound = "ambient_stage1", AmbientSoundRandom = "random_stage1", BossVehiclePlayrateEasy = 0.8f, BossVehiclePlayrateMedium = 1.0f, BossVehiclePlayrateHard = 1.25f } },
		{ "STAGE2", new StageData { StageName = "villa_level", StageIndex = 1, MinRotationY = -60, MaxRotationY = 60, MinRotationX = -30, MaxRotationX = 30, StageTimeEasy = 300, StageTimeMedium = 240, StageTimeHard = 180, BossTime = 60, AmbientSound = "ambient_stage2", AmbientSoundRandom = "random_stage2", BossVehiclePlayrateEasy = 0.8f, BossVehiclePlayrateMedium = 1.0f, BossVehiclePlayrateHard = 1.25f } },
		{ "STAGE3", new StageData { StageName = "japan_level", StageIndex = 2, MinRotationY = -60, MaxRotationY = 60, MinRotationX = -30, MaxRotationX = 30, StageTimeEasy = 300, StageTimeMedium = 240, StageTimeHard = 180, BossTime = 60, AmbientSound = "ambient_stage3", AmbientSoundRandom = "random_stage3", BossVehiclePlayrateEasy = 0.8f, BossVehiclePlayrateMedium = 1.0f, BossVehiclePlayrateHard = 1.25f } },
		{ "STAGE4", new StageData { StageName = "skyscraper_level", StageIndex = 3, MinRotationY = -60, MaxRotationY = 60, MinRotationX = -30, MaxRotationX = 30, StageTimeEasy = 300, StageTimeMedium = 240, StageTimeHard = 180, BossTime = 60, AmbientSound = "ambient_stage4", AmbientSoundRandom = "random_stage4", BossVehiclePlayrateEasy = 0.8f, BossVehiclePlayrateMedium = 1.0f, BossVehiclePlayrateHard = 1.25f } }
	};

	public static WeaponData CurrentWeapon;
	public static StageData CurrentStage;
	public static float BulletTimeCoeff = 1.0f;

	public UIManager uiManager;
	public GameHUD gameHUD;
	public LocalizationUtils Localization;
	public LocalizationsManager localizationsManager;
	public Fader fader;
	public bool firstTimeInStartPage = true;

	public Difficulty GameDifficulty;
	public GameStates GameState = GameStates.Menu;
	public GameOverTypes GameOverType;

	public Player thePlayer;
	public GameCameraController gameCameraController;
	public LevelAssets levelAssets;
	public Enemy[] Enemies = new Enemy[0];
	public GameObject BossVehicleGo;
	public Animation BossVehicleAnim;

	public int CurrentPoints;
	public int ComboCounter = 1;
	public int KilledEnemies;
	public bool BossKilled;
	public float BossKilledTime;
	public bool BulletTimeOn;
	public float BulletTimeValue = 100.0f;

	private PlayerCameraController m_pPlayerCameraController;
	private Enemy m_pBoss;
	private List<Enemy> m_kAlertedEnemies = new List<Enemy>();
	private bool m_bStartLevel = false;
	private bool m_bPlayUIMusic = false;
	private bool m_bBossPhase = false;
	private float m_fStageEndTime;
	private int m_iShownSeconds;
	private float m_fTimeSaved;
	private float m_fComboStartTime;
	private float m_fAlertBarScale;
	private float m_fBulletTimeBarScale;

	void Awake()
	{
		Instance = this;
		// The nav bars' OnEnable reads the sound manager before its Start runs.
		GameAudioManager.Instance = GetComponent<GameAudioManager>();
		DontDestroyOnLoad(gameObject);

		PlayerData.Load();
		Localization = GameObject.Find("LanguageSelector").GetComponent<LocalizationUtils>();
		localizationsManager = LocalizationsManager.Instance;

		CurrentWeapon = Weapons["WEAPON" + (PlayerData.currentWeapon + 1)];
		CurrentStage = GetStage(PlayerData.lastStage);
		GameDifficulty = (Difficulty)PlayerData.lastDifficulty;
	}

	private static StageData GetStage(int iStageIndex)
	{
		foreach (KeyValuePair<string, StageData> kStage in Stages)
		{
			if (kStage.Value.StageIndex == iStageIndex)
			{
				return kStage.Value;
			}
		}

		return null;
	}

	#region MENUS

	/// <summary>
	/// Called by the start page's Awake. The sound manager starts a frame later, so the UI music
	/// waits for the next Update.
	/// </summary>
	public void UiLoaded()
	{
		Debug.Log("[ UI ] : GameManager::UiLoaded");
		uiManager.GoToPage("StartPage");
		m_bPlayUIMusic = true;
	}

	public void LoadStage()
	{
		BroadcastLevelMessage("OnReset");
		ResetGameState();
		Application.LoadLevel(CurrentStage.StageName);
		GameAudioManager.Instance.StopAllSources();
	}

	public void ReturnToStartPage()
	{
		LeaveLevel();
		uiManager.GoToPage("StartPage");
	}

	public void ReturnToChoosePage()
	{
		LeaveLevel();
		uiManager.GoToPage("ChoosePage");
	}

	private void LeaveLevel()
	{
		// Left from the pause menu: the sources come back from the pause's mute first.
		if (GameState == GameStates.Paused)
		{
			BroadcastLevelMessage("OnResume");
		}
		BroadcastLevelMessage("OnReset");
		ResetGameState();
		Application.LoadLevel("empty_scene");
		GameAudioManager.Instance.StopAllSources();
		GameAudioManager.Instance.PlayUIMusic();
	}

	public void OnNorronorBtnClick()
	{
		Application.ExternalCall("onPortalLinkClick", "logo");
	}

	public void OnMoreGamesBtnClick()
	{
		Application.ExternalCall("onPortalLinkClick", "moregames");
	}

	#endregion

	#region LEVEL

	void OnLevelWasLoaded(int iLevel)
	{
		// The level's objects run their Start before the next Update, which starts the level.
		m_bStartLevel = (Application.loadedLevelName == CurrentStage.StageName);
	}

	/// <summary>
	/// Spawns the guards for the difficulty (setups 0 to the difficulty's index), hides the boss
	/// and runs the flyover under the tutorial popup.
	/// </summary>
	private void StartLevel()
	{
		Debug.Log("GameManager::StartLevel " + Application.loadedLevelName);

		thePlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		m_pPlayerCameraController = thePlayer.PlayerCamera.GetComponent<PlayerCameraController>();
		gameCameraController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameCameraController>();
		levelAssets = FindObjectOfType<LevelAssets>();
		BossVehicleGo = GameObject.FindGameObjectWithTag("BOSS_VEHICLE");
		BossVehicleAnim = BossVehicleGo.GetComponent<Animation>();
		m_pBoss = BossVehicleGo.GetComponentInChildren<Enemy>();
		BossVehicleGo.SetActive(false);

		List<int> aSetups = new List<int>();
		for (int i = 0; i <= (int)GameDifficulty; i++)
		{
			aSetups.Add(i);
		}
		WaypointsManager.Instance.Initialize();
		WaypointsManager.Instance.SpawnEnemies(ref aSetups);
		Enemies = FindObjectsOfType<Enemy>();

		CurrentPoints = 0;
		KilledEnemies = 0;
		ComboCounter = 1;
		BossKilled = false;
		BulletTimeValue = 100.0f;
		m_bBossPhase = false;
		m_kAlertedEnemies.Clear();

		BroadcastLevelMessage("OnLevelStarted");

		thePlayer.enabled = false;
		GameState = GameStates.Slideshow;
		gameCameraController.State = (int)GameCameraController.States.SlideShow;
		fader.StartFadeIn(1.0f, 1.0f);
		uiManager.PushPopup("PopupTutorial", true);
	}

	/// <summary>
	/// Called by the tutorial popup: the HUD, the player's view, a full clip, the stage timer for
	/// the difficulty and the in-game music.
	/// </summary>
	public void StartGameplaySession()
	{
		uiManager.GoToPage("GameHUD");

		gameCameraController.State = (int)GameCameraController.States.VoidState;
		thePlayer.enabled = true;
		m_pPlayerCameraController.State = (int)PlayerCameraController.States.Normal;
		thePlayer.ReloadImmediately();
		Player.NumAlerts = 0;
		Player.NumSuspicious = 0;

		if (m_fAlertBarScale == 0.0f)
		{
			m_fAlertBarScale = gameHUD.AlertBar.transform.localScale.x;
			m_fBulletTimeBarScale = gameHUD.BulletTimeBar.transform.localScale.x;
		}

		float fStageTime = CurrentStage.StageTimeEasy;
		if (GameDifficulty == Difficulty.MEDIUM)
		{
			fStageTime = CurrentStage.StageTimeMedium;
		}
		else if (GameDifficulty == Difficulty.HARD)
		{
			fStageTime = CurrentStage.StageTimeHard;
		}
		m_fStageEndTime = TimeManager.Instance.MasterSource.TotalTime + fStageTime;
		m_iShownSeconds = -1;

		GameAudioManager.Instance.PlayIngameMusic();
		GameState = GameStates.Playing;
	}

	void Update()
	{
		if (m_bPlayUIMusic)
		{
			m_bPlayUIMusic = false;
			GameAudioManager.Instance.PlayUIMusic();
		}

		if (m_bStartLevel)
		{
			m_bStartLevel = false;
			StartLevel();
			return;
		}

		if (GameState == GameStates.Paused && !uiManager.IsPopupInStack("PopupPause"))
		{
			ResumeGame();
		}
		else if (GameState == GameStates.Playing && !TimeManager.Instance.MasterSource.IsPaused)
		{
			UpdatePlaying();
		}
	}

	private void UpdatePlaying()
	{
		if (Input.GetKeyDown(KeyCode.P))
		{
			PauseGame();
			return;
		}

		float fNow = TimeManager.Instance.MasterSource.TotalTime;

		int iSecondsLeft = Mathf.Max(0, (int)(m_fStageEndTime - fNow));
		if (iSecondsLeft != m_iShownSeconds)
		{
			m_iShownSeconds = iSecondsLeft;
			gameHUD.UpdateStageTimeText(iSecondsLeft);
		}

		if (BossKilled)
		{
			GameOver(GameOverTypes.COMPLETED);
			return;
		}

		if (fNow >= m_fStageEndTime || (m_bBossPhase && BossVehicleAnim[BossVehicleAnim.clip.name].normalizedTime >= 1.0f))
		{
			GameOver(m_bBossPhase ? GameOverTypes.COMPLETED_NO_BOSS : GameOverTypes.OUT_OF_TIME);
			return;
		}

		if (Player.Stealth <= 0.0f)
		{
			GameOver(GameOverTypes.DISCOVERED);
			return;
		}

		// Left click in the scope shoots, right click leaves the scope.
		if (m_pPlayerCameraController.State == (int)PlayerCameraController.States.Aim)
		{
			if (Input.GetMouseButtonDown(0))
			{
				thePlayer.Shoot();
			}
			else if (Input.GetMouseButtonDown(1))
			{
				m_pPlayerCameraController.State = (int)PlayerCameraController.States.AimToNormal;
			}
		}

		UpdateBulletTime();
		UpdateCombo(fNow);

		gameHUD.AlertEffect.SetActive(m_kAlertedEnemies.Count > 0);
		ScaleBarX(gameHUD.AlertBar, m_fAlertBarScale * (100.0f - Player.Stealth) / 100.0f);

		int iGuardsLeft = 0;
		foreach (Enemy pEnemy in Enemies)
		{
			if (pEnemy != null && !pEnemy.IsBoss && !pEnemy.IsDead)
			{
				iGuardsLeft++;
			}
		}
		gameHUD.StageEnemiesText.text = iGuardsLeft.ToString();
		gameHUD.StageScoreText.text = CurrentPoints.ToString();

		if (iGuardsLeft == 0 && !m_bBossPhase)
		{
			StartBossScene();
		}
	}

	/// <summary>
	/// Bullet time runs while space is held and the bar is not empty; guards move slower by
	/// BulletTimeCoeff.
	/// </summary>
	private void UpdateBulletTime()
	{
		BulletTimeOn = Input.GetKey(KeyCode.Space) && BulletTimeValue > 0.0f;
		BulletTimeCoeff = BulletTimeOn ? BULLET_TIME_SLOWDOWN : 1.0f;

		if (BulletTimeOn)
		{
			BulletTimeValue = Mathf.Max(0.0f, BulletTimeValue - BULLET_TIME_DRAIN * TimeManager.Instance.MasterSource.DeltaTime);
		}

		gameHUD.BulletTimeEffect.SetActive(BulletTimeOn);
		ScaleBarX(gameHUD.BulletTimeBar, m_fBulletTimeBarScale * BulletTimeValue / 100.0f);
	}

	private void ScaleBarX(GameObject pBar, float fScaleX)
	{
		Vector3 kScale = pBar.transform.localScale;
		pBar.transform.localScale = new Vector3(fScaleX, kScale.y, kScale.z);
	}

	/// <summary>
	/// Each kill that pays points within COMBO_TIME of the last one raises the multiplier, up to 5.
	/// The bar runs down over COMBO_TIME and the multiplier then drops back to 1.
	/// </summary>
	public void IncreaseCombo()
	{
		ComboCounter = Mathf.Min(ComboCounter + 1, MAX_COMBO);
		m_fComboStartTime = TimeManager.Instance.MasterSource.TotalTime;

		gameHUD.ShowComboBar();
		gameHUD.UpdateComboBarMultiplier(ComboCounter);
		gameHUD.UpdateComboBar(0.0f);
	}

	private void UpdateCombo(float fNow)
	{
		if (ComboCounter <= 1)
		{
			return;
		}

		float fElapsed = (fNow - m_fComboStartTime) / COMBO_TIME;
		if (fElapsed >= 1.0f)
		{
			ComboCounter = 1;
			gameHUD.HideComboBar();
		}
		else
		{
			gameHUD.UpdateComboBar(fElapsed);
		}
	}

	public void StartAlert(Enemy pEnemy)
	{
		if (!m_kAlertedEnemies.Contains(pEnemy))
		{
			m_kAlertedEnemies.Add(pEnemy);
			if (gameHUD.gameObject.activeSelf)
			{
				gameHUD.ShowMalusText(localizationsManager.GetString("{discovered}"));
			}
		}
	}

	public void EndAlert(Enemy pEnemy)
	{
		m_kAlertedEnemies.Remove(pEnemy);
	}

	/// <summary>
	/// Guards turn alert from alarms only while the mission runs, not during the flyover, the boss
	/// scene or after the end.
	/// </summary>
	public bool CanChangeToAlertState()
	{
		return GameState == GameStates.Playing;
	}

	/// <summary>
	/// Every guard is dead: the stage timer stops (what is left is the time saved), the boss's
	/// vehicle sets off at the difficulty's playrate and the game camera plays the boss scene.
	/// </summary>
	private void StartBossScene()
	{
		m_bBossPhase = true;
		m_fTimeSaved = Mathf.Max(0.0f, m_fStageEndTime - TimeManager.Instance.MasterSource.TotalTime);
		GameState = GameStates.BossScene;

		BossVehicleGo.SetActive(true);
		Enemies = FindObjectsOfType<Enemy>();

		float fPlayrate = CurrentStage.BossVehiclePlayrateEasy;
		if (GameDifficulty == Difficulty.MEDIUM)
		{
			fPlayrate = CurrentStage.BossVehiclePlayrateMedium;
		}
		else if (GameDifficulty == Difficulty.HARD)
		{
			fPlayrate = CurrentStage.BossVehiclePlayrateHard;
		}
		BossVehicleAnim[BossVehicleAnim.clip.name].speed = fPlayrate;
		BossVehicleAnim.Play();

		gameCameraController.State = (int)GameCameraController.States.Boss;
		gameCameraController.StartBossScene(m_pBoss);
		gameHUD.AlertBoss.SetActive(true);
	}

	/// <summary>
	/// Called by the game camera when the boss clip ends: back to the player's view with the boss
	/// timer running.
	/// </summary>
	public void ExitBossScene()
	{
		gameCameraController.State = (int)GameCameraController.States.VoidState;
		m_pPlayerCameraController.State = (int)PlayerCameraController.States.Normal;
		m_fStageEndTime = TimeManager.Instance.MasterSource.TotalTime + CurrentStage.BossTime;
		GameState = GameStates.Playing;
	}

	/// <summary>
	/// The seconds left on the stage timer when the last guard fell, for a completed stage only.
	/// </summary>
	public float GetTimeSaved()
	{
		return (GameOverType == GameOverTypes.COMPLETED) ? m_fTimeSaved : 0.0f;
	}

	private void GameOver(GameOverTypes eType)
	{
		Debug.Log("GameManager::GameOver " + eType);

		GameOverType = eType;
		GameState = GameStates.GameOver;
		BulletTimeOn = false;
		BulletTimeCoeff = 1.0f;

		BroadcastLevelMessage("OnLevelEnd");
		thePlayer.enabled = false;
		m_pPlayerCameraController.State = (int)PlayerCameraController.States.VoidState;
		fader.StartFadeOut(0.5f, 0.0f);

		RewardPage.HasToSubmit = true;
		uiManager.GoToPage("RewardPage");
	}

	private void PauseGame()
	{
		GameState = GameStates.Paused;
		TimeManager.Instance.MasterSource.Pause();
		// The boss's vehicle runs on the engine's clock: it waits while the game is paused.
		BossVehicleAnim.enabled = false;
		BroadcastLevelMessage("OnPause");
		GameAudioManager.Instance.LowerMusicVolume();
		uiManager.PushPopup("PopupPause", true);
	}

	private void ResumeGame()
	{
		GameState = GameStates.Playing;
		TimeManager.Instance.MasterSource.Resume();
		BossVehicleAnim.enabled = true;
		BroadcastLevelMessage("OnResume");
		GameAudioManager.Instance.ResetMusicVolume();
	}

	private void ResetGameState()
	{
		GameState = GameStates.Menu;
		TimeManager.Instance.MasterSource.Resume();
		RallentyManager.Instance.ResetRallenty();
		BulletTimeOn = false;
		BulletTimeCoeff = 1.0f;
		m_bBossPhase = false;
		m_kAlertedEnemies.Clear();
		fader.ResetFade();
	}

	private void BroadcastLevelMessage(string strMessage)
	{
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			go.SendMessage(strMessage, SendMessageOptions.DontRequireReceiver);
		}
	}

	#endregion

	#region SHOTS

	/// <summary>
	/// The master clock stands still while the guards hold their predicted pose for the shot's
	/// raycasts.
	/// </summary>
	public void OnPrediction()
	{
		TimeManager.Instance.MasterSource.Pause();
	}

	public void OnPredictionDone()
	{
		TimeManager.Instance.MasterSource.Resume();
	}

	public bool IsHumanObj(GameObject go)
	{
		return go.CompareTag("HUMAN");
	}

	/// <summary>
	/// Bullets pass through triggers (near-miss and water volumes) and other bullets.
	/// </summary>
	public bool IsPenetratingObj(GameObject go)
	{
		Collider pCollider = go.GetComponent<Collider>();
		return (pCollider != null && pCollider.isTrigger) || go.CompareTag("BULLET");
	}

	/// <summary>
	/// A predicted head shot freezes its guard in the predicted pose and the game camera follows
	/// the bullet.
	/// </summary>
	public void NotifyShoot(Bullet pBullet)
	{
		if (pBullet.IsHeadShot)
		{
			pBullet.EnemyHeadShoot.SendMessage("OnPredictionHit");
			gameCameraController.FollowBullet(pBullet);
		}
	}

	public void OnFollowBulletEnd()
	{
		gameCameraController.State = (int)GameCameraController.States.VoidState;
	}

	#endregion
}
