using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the example level for GameplayTests and CombatRulesTests: the mission at a difficulty with a
/// weapon, and aimed shots by mouse moves.
/// </summary>
static class Level
{
	static readonly float[] SCOPE_SENSITIVITY = { 15.5f, 35.2f, 54.8f, 75.2f, 190.2f };

	/// <summary>
	/// The mission at a difficulty with a weapon; pLevelLoaded runs once the level is loaded, before it
	/// starts.
	/// </summary>
	public static void Start(int iDifficulty = 0, int iWeapon = 0, Action pLevelLoaded = null)
	{
		GameDriver.Start(() =>
		{
			PlayerPrefs.SetInt("lastDifficulty", iDifficulty);
			PlayerPrefs.SetInt("UnlockedMedium", 1);
			PlayerPrefs.SetInt("UnlockedHard", 1);
			PlayerPrefs.SetInt("UnlockedNewDifficultyShown", 1);
			PlayerPrefs.SetInt("currentWeapon", iWeapon);
			PlayerPrefs.SetInt("weaponsUnlocked_" + iWeapon, 1);
		});
		if (pLevelLoaded == null)
		{
			GameDriver.StartMission();
			return;
		}
		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/btPlay", "click BriefingPage/btContinue");
		WaitUntil(() => GameObject.Find("Level") != null, 1.0f);
		pLevelLoaded();
		GameDriver.Do("wait 1", "click PopupTutorial/btPlay", "wait 0.2");
	}

	/// <summary>
	/// The guard spawned on the waypoint root of that name.
	/// </summary>
	public static Enemy Patrol(string strRoot)
	{
		return Array.Find(GameDriver.Game.Enemies, e => e.GetWaypointRoot() != null && e.GetWaypointRoot().name == strRoot);
	}

	public static Vector3 Head(Enemy pGuard)
	{
		return pGuard.transform.Find("head").position;
	}

	/// <summary>
	/// The radar icon placed over the guard's head.
	/// </summary>
	public static SpriteRenderer Radar(Enemy pGuard)
	{
		Vector3 kHead = Head(pGuard);
		EnemyRadar pRadar = Array.Find(UnityEngine.Object.FindObjectsOfType<EnemyRadar>(), r => Mathf.Abs(r.transform.position.x - kHead.x) + Mathf.Abs(r.transform.position.z - kHead.z) < 0.1f);
		Assert.True(pRadar != null && pRadar.transform.position.y > kHead.y);
		return pRadar.GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Frames until pDone holds, at most fSeconds.
	/// </summary>
	public static void WaitUntil(Func<bool> pDone, float fSeconds)
	{
		for (float t = 0.0f; t < fSeconds && !pDone(); t += EngineHost.FrameLength)
		{
			EngineHost.Frame();
		}
		Assert.True(pDone());
	}

	public static bool Active(string strPath)
	{
		GameObject go = GameObject.Find(strPath);
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// A long wait in half-second frames and physics steps, to keep the test fast.
	/// </summary>
	public static void WaitLong(float fSeconds)
	{
		float fFrame = EngineHost.FrameLength;
		float fFixed = Time.fixedDeltaTime;
		EngineHost.FrameLength = Time.fixedDeltaTime = 0.5f;
		try
		{
			EngineHost.Run(fSeconds);
		}
		finally
		{
			EngineHost.FrameLength = fFrame;
			Time.fixedDeltaTime = fFixed;
		}
	}

	/// <summary>
	/// Scopes in and zooms twice with E, where the view sways least.
	/// </summary>
	public static void ScopeAndZoom()
	{
		GameDriver.ScopeIn();
		GameDriver.Do("press E", "wait 0.15", "press E", "wait 0.15");
	}

	/// <summary>
	/// Turns the view with the mouse onto kPoint, at the sensitivity of the current view.
	/// </summary>
	public static void AimAt(Vector3 kPoint)
	{
		Transform pCamera = GameDriver.Find("PlayerCamera").transform;
		Vector3 kDir = kPoint - pCamera.position;
		Vector3 kAngles = pCamera.localEulerAngles;
		float fYaw = Mathf.DeltaAngle(kAngles.y, (float)Math.Atan2(kDir.x, kDir.z) * Mathf.Rad2Deg);
		float fPitch = Mathf.DeltaAngle(kAngles.x, -(float)Math.Asin(kDir.y / kDir.magnitude) * Mathf.Rad2Deg);
		GameObject pScope = GameObject.Find("ScopeCamera");
		float fSensitivity = pScope != null ? SCOPE_SENSITIVITY[pScope.GetComponent<FOVControl>().GetCurrentFOV()] : 1.5f;
		GameDriver.Do(FormattableString.Invariant($"move {fYaw * fSensitivity / 3.0f} {-fPitch * fSensitivity / 3.0f}"), "wait 0.6");
	}

	public static void ShootAt(Vector3 kPoint)
	{
		AimAt(kPoint);
		GameDriver.Shoot();
	}
}

/// <summary>
/// A level from the flyover to the reward page, through the example's level and typed commands.
/// </summary>
public class GameplayTests
{
	static string Reason()
	{
		return GameDriver.Text("RewardNegative/animation/tfMissionFailedReason");
	}

	/// <summary>
	/// The flyover cycles its camera clips under the tutorial; space starts the mission: HUD, music, the
	/// easy timer.
	/// </summary>
	[Fact]
	public void FlyoverRunsUnderTheTutorialUntilSpaceStartsTheMission()
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/btPlay", "click BriefingPage/btContinue", "wait 1");
		Assert.Equal(GameManager.GameStates.Slideshow, GameDriver.Game.GameState);
		Assert.Equal("PopupTutorial", GameDriver.Game.uiManager.FrontPopup.name);
		Assert.False(GameDriver.Find("Player").GetComponent<Player>().enabled);
		Animation pFlyover = GameDriver.Find("GameCameraView").GetComponent<Animation>();
		Assert.True(pFlyover.IsPlaying("harbour_cameraShow1"));
		GameDriver.Do("wait 3");
		Assert.True(pFlyover.IsPlaying("harbour_cameraShow2"));

		GameDriver.Do("press Space", "wait 0.1");
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		Assert.Equal("GameHUD", GameDriver.Game.uiManager.ActivePageName);
		Assert.False(Level.Active("GameCameraView"));
		Assert.Equal("04:59", GameDriver.Text("GameHUD/tfTimeLeft"));
		AudioSource[] aSources = GameDriver.Find("GameManagers").GetComponents<AudioSource>();
		Assert.Contains(aSources, s => s.isPlaying && s.clip.name == "music");
		Assert.Contains(aSources, s => s.isPlaying && s.clip.name == "ambient_stage1");
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Setups 0 to the difficulty's index spawn patrols, and the stage timer starts at the difficulty's time.
	/// </summary>
	[Theory]
	[InlineData(1, "03:59", "5")]
	[InlineData(2, "02:59", "6")]
	public void DifficultySetsTheGuardsAndTheStageTimer(int iDifficulty, string strTime, string strGuards)
	{
		Level.Start(iDifficulty);
		Assert.Equal(strTime, GameDriver.Text("GameHUD/tfTimeLeft"));
		Assert.Equal(strGuards, GameDriver.Text("GameHUD/tfEnemies"));
		Assert.Empty(GameDriver.Errors());
	}

	static float Angle(float fEuler)
	{
		return Mathf.DeltaAngle(0.0f, fEuler);
	}

	/// <summary>
	/// The mouse turns the view, within the stage's view limits.
	/// </summary>
	[Fact]
	public void MouseTurnsTheViewWithinTheStageLimits()
	{
		Level.Start();
		Transform pCamera = GameDriver.Find("PlayerCamera").transform;
		GameDriver.Do("move 40 50", "wait 1");
		Assert.Equal(60.0f, Angle(pCamera.localEulerAngles.y), 0.2f);
		Assert.Equal(-30.0f, Angle(pCamera.localEulerAngles.x), 0.2f);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Left click scopes in with the weapon's crosshair; E and the wheel step the zoom, turning slower;
	/// right click leaves.
	/// </summary>
	[Fact]
	public void ScopeShowsTheWeaponsCrosshairAndZoomsInSteps()
	{
		Level.Start(0, 2);
		GameDriver.ScopeIn();
		Camera pScope = GameDriver.Find("ScopeCamera").GetComponent<Camera>();
		Assert.True(Level.Active("Lens"));
		Assert.True(Level.Active("GameHUD/Crosshair3"));
		Assert.False(Level.Active("GameHUD/Crosshair1"));
		GameDriver.Do("press E", "wait 0.5");
		Assert.Equal(12.0f, pScope.fieldOfView, 0.5f);
		GameDriver.Do("scroll 1", "wait 0.5");
		Assert.Equal(7.0f, pScope.fieldOfView, 0.5f);
		Transform pCamera = GameDriver.Find("PlayerCamera").transform;
		float fYaw = Angle(pCamera.localEulerAngles.y);
		GameDriver.Do("move 100 0", "wait 1");
		Assert.Equal(fYaw + 300.0f / 54.8f, Angle(pCamera.localEulerAngles.y), 0.05f);

		GameDriver.Do("mousedown 1", "mouseup 1", "wait 0.6");
		Assert.False(Level.Active("ScopeCamera"));
		Assert.False(Level.Active("GameHUD/Crosshair3"));
		Assert.Equal((int)PlayerCameraController.States.Normal, pCamera.GetComponent<PlayerCameraController>().State);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Each living guard carries a radar arrow above its head, in the normal view and in the scope.
	/// </summary>
	[Fact]
	public void RadarArrowsFloatOverTheGuards()
	{
		Level.Start();
		for (int i = 0; i < 2; i++)
		{
			foreach (Enemy pGuard in GameDriver.Game.Enemies)
			{
				Assert.True(Level.Radar(pGuard).enabled);
				Assert.Equal("radar_arrow", Level.Radar(pGuard).sprite.name);
			}
			GameDriver.ScopeIn();
		}
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A head shot at a guard walking above the water is predicted where the guard will be: the game
	/// camera follows the bullet in slow motion while the mission and the other guards go on, the head
	/// is hit where it was announced for 500 points, the clip shows a round less, and the body falls
	/// into the water for the hidden-body bonus at the risen combo.
	/// </summary>
	[Fact]
	public void HeadShotKillsTheGuardUnderTheBulletCamera()
	{
		Level.Start(2, 0, () =>
		{
			foreach (WaypointNode pNode in UnityEngine.Object.FindObjectsOfType<WaypointNode>())
			{
				pNode.StopChance = 0.0f;
			}
		});
		Enemy pGuard = Level.Patrol("Root_2");
		Enemy pOther = Level.Patrol("Root_0");
		Level.ScopeAndZoom();
		// Walking along the edge (x -10..10) with 4 m to go before the corner.
		Level.WaitUntil(() => Mathf.Abs(pGuard.Velocity.x) > 1.0f && 10.0f - Mathf.Abs(Level.Head(pGuard).x) > 4.0f, 20.0f);
		Vector3 kVel = pGuard.Velocity;
		Vector3 kAim = Level.Head(pGuard) + kVel;
		Level.AimAt(kAim);
		// Fired as the guard's head is the bullet's flight (and a frame) short of the aimed point.
		float fLead = kVel.magnitude * ((kAim - GameDriver.Find("PlayerCamera").transform.position).magnitude / Bullet.BULLET_SPEED + EngineHost.FrameLength);
		Level.WaitUntil(() => Vector3.Dot(kAim - Level.Head(pGuard), kVel.normalized) <= fLead, 1.0f);
		GameDriver.Shoot();
		GameDriver.Do("wait 0.05");
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		Assert.Equal(Enemy.States.PREDICTION, GameDriver.State(pGuard));
		Assert.True(Level.Active("GameCameraView"));
		Assert.True(TimeManager.Instance.MasterSource.TimeScale < 1.0f);
		Assert.False(Level.Active("GameHUD/Bullets1/Bullet_4"));
		Assert.True(Level.Active("GameHUD/Bullets1/Bullet_3"));
		Vector3 kOther = pOther.transform.position;
		GameDriver.Do("wait 0.5");
		Assert.True(Level.Active("GameCameraView"));
		Assert.NotEqual(kOther, pOther.transform.position);
		Assert.True(pGuard.IsDead);
		Assert.True(Level.Active("GameHUD/HeadshotFlyer"));
		Assert.Equal("500", GameDriver.Text("GameHUD/tfScore"));
		Assert.Equal("5", GameDriver.Text("GameHUD/tfEnemies"));
		string strLog = string.Join("\n", GameDriver.Log);
		string strAnnounced = System.Text.RegularExpressions.Regex.Match(strLog, @"HEADSHOT ATTEND AT POS (\(.*?\))").Groups[1].Value;
		Assert.Contains("impactTargetPosition= " + strAnnounced, strLog);

		GameDriver.Do("wait 3");
		Assert.False(Level.Active("GameCameraView"));
		Assert.True(Level.Active("GameHUD/HiddenBodyFlyer"));
		Assert.Equal((GameManager.HEADSHOT_KILL_POINTS + 2 * GameManager.HIDE_BODY_POINTS).ToString(), GameDriver.Text("GameHUD/tfScore"));
		Assert.True(Level.Active("GameHUD/Combo/Combo_x3"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Twenty shots empty the third weapon's clip and bring up the reload prompt; R refills it in that
	/// weapon's 1.5 s.
	/// </summary>
	[Fact]
	public void EmptyClipPromptsAndRReloadsInTheWeaponsTime()
	{
		Level.Start(0, 2);
		// Into the ground, away from the guards.
		Level.AimAt(new Vector3(20.0f, 0.0f, 25.0f));
		GameDriver.ScopeIn();
		for (int i = 0; i < 20; i++)
		{
			GameDriver.Do("mousedown 0", "mouseup 0", "wait 0.12");
		}
		Assert.Equal(0, Player.Bullets);
		Assert.Equal("RELOAD", GameDriver.Text("GameHUD/tfReload"));
		Assert.True(Level.Active("GameHUD/ReloadKeyIcon"));
		Assert.False(Level.Active("GameHUD/Bullets3/Bullet_0"));

		GameDriver.Do("press R", "wait 1.4");
		Assert.Equal("RELOADING...", GameDriver.Text("GameHUD/tfReload"));
		Assert.Equal(0, Player.Bullets);
		GameDriver.Do("wait 0.2");
		Assert.Equal(20, Player.Bullets);
		Assert.False(Level.Active("GameHUD/tfReload"));
		Assert.True(Level.Active("GameHUD/Bullets3/Bullet_19"));
		Assert.Empty(GameDriver.Errors());
	}

	static WaypointNode NodeAt(WaypointNode[] aNodes, Enemy pGuard)
	{
		return Array.Find(aNodes, n => (n.transform.position - pGuard.transform.position).magnitude < 0.05f);
	}

	/// <summary>
	/// A patrol walks its guard from node to neighbouring node, where it stops for the node's wait.
	/// </summary>
	[Fact]
	public void PatrolWalksTheGuardToTheNextNodeAndWaitsThere()
	{
		WaypointNode[] aNodes = null;
		Level.Start(0, 0, () =>
		{
			aNodes = GameDriver.Find("Root_0").GetComponentsInChildren<WaypointNode>();
			foreach (WaypointNode pNode in aNodes)
			{
				pNode.StopChance = 100.0f;
				pNode.StopAverageTime = 2.0f;
				// 6 m/s, to keep the test short.
				pNode.SpeedDiminishFactor = 4.0f;
			}
		});
		Enemy pGuard = Level.Patrol("Root_0");
		WaypointNode pFrom = null;
		WaypointNode pTo = null;
		float fArrived = 0.0f;
		float fTime = 0.0f;
		for (; fTime < 12.0f; fTime += EngineHost.FrameLength)
		{
			WaypointNode pAt = NodeAt(aNodes, pGuard);
			if (pTo == null && pAt != null && pFrom != null && pAt != pFrom)
			{
				pTo = pAt;
				fArrived = fTime;
			}
			else if (pTo == null && pAt != null)
			{
				pFrom = pAt;
			}
			else if (pTo != null && pAt == null)
			{
				break;
			}
			EngineHost.Frame();
		}
		Assert.True(pTo == pFrom.NextNode || pTo == pFrom.PrevNode);
		Assert.InRange(fTime - fArrived, 1.0f, 3.0f);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A bullet passing close makes a guard suspicious of the ground ahead of it; a second one a second
	/// later alerts it.
	/// </summary>
	[Fact]
	public void NearMissesMakeAGuardSuspiciousThenAlerted()
	{
		Level.Start();
		Enemy pGuard = GameDriver.Guard("Guard_Open");
		// At the yard's far edge, so that shots beside its head fly on over the water and strike nothing.
		pGuard.transform.position = new Vector3(0.0f, 0.0f, 49.5f);
		pGuard.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		Level.ScopeAndZoom();
		Level.ShootAt(Level.Head(pGuard) + new Vector3(0.6f, 0.0f, 0.0f));
		GameDriver.Do("wait 0.7");
		Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(pGuard));
		Assert.True((pGuard.SuspiciousPos - new Vector3(0.0f, 0.0f, 44.5f)).magnitude < 0.01f);
		Assert.Equal("X 1", GameDriver.Text("GameHUD/tfNumSuspicious"));
		Assert.Equal("radar_suspicious", Level.Radar(pGuard).sprite.name);

		GameDriver.Do("wait 0.6");
		GameDriver.Shoot();
		GameDriver.Do("wait 0.6");
		Assert.Equal(Enemy.States.ALERT, GameDriver.State(pGuard));
		Assert.Equal("X 1", GameDriver.Text("GameHUD/tfNumAlerts"));
		Assert.Equal("You have been discovered", GameDriver.Text("GameHUD/Malus/tfMalus"));
		Assert.True(Level.Active("GameHUD/AlertEffect"));
		Assert.Equal("radar_alert", Level.Radar(pGuard).sprite.name);
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A bullet striking the ground makes the guards within 10 m suspicious of the impact point; one
	/// farther off stays calm.
	/// </summary>
	[Fact]
	public void ImpactInTheGroundAlertsTheGuardsInRange()
	{
		Level.Start();
		Level.ScopeAndZoom();
		Vector3 kImpact = new Vector3(3.0f, 0.0f, 25.0f);
		Level.ShootAt(kImpact);
		GameDriver.Do("wait 0.3");
		foreach (string strName in new[] { "Guard_Front", "Guard_Open" })
		{
			Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(GameDriver.Guard(strName)));
			Assert.True((GameDriver.Guard(strName).SuspiciousPos - kImpact).magnitude < 0.1f);
		}
		Assert.Equal(Enemy.States.NORMAL, GameDriver.State(GameDriver.Guard("Guard_Walled")));
		Assert.Equal("X 2", GameDriver.Text("GameHUD/tfNumSuspicious"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A guard killed in sight of another makes it suspicious, and the body left lying alerts it; the guard
	/// behind the wall stays calm.
	/// </summary>
	[Fact]
	public void BodyAlertsTheGuardInSightButNotTheOneBehindTheWall()
	{
		Level.Start();
		GameDriver.ScopeIn();
		GameDriver.Shoot();
		GameDriver.Do("wait 3");
		Assert.True(GameDriver.Guard("Guard_Front").IsDead);
		Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(GameDriver.Guard("Guard_Open")));
		Assert.Equal(Enemy.States.NORMAL, GameDriver.State(GameDriver.Guard("Guard_Walled")));
		GameDriver.Do("wait 3");
		Assert.Equal(Enemy.States.ALERT, GameDriver.State(GameDriver.Guard("Guard_Open")));
		Assert.Equal(Enemy.States.NORMAL, GameDriver.State(GameDriver.Guard("Guard_Walled")));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// An alerted patrol guard runs to its hiding node behind the crate and crouches there facing the player.
	/// </summary>
	[Fact]
	public void AlertedGuardRunsToItsHidingNode()
	{
		Level.Start();
		Enemy pGuard = Level.Patrol("Root_0");
		// Alerted directly: by shots it would take a hit or two near misses.
		pGuard.State = (int)Enemy.States.ALERT;
		GameDriver.Do("wait 8");
		Assert.True(pGuard.IsHidden());
		Assert.True((pGuard.transform.position - GameDriver.Find("Root_0/Hiding").transform.position).magnitude < 0.05f);
		Assert.True(pGuard.transform.forward.z < -0.99f);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A guard shot dead over the water falls toward its falling node, splashes in for the hidden-body bonus and
	/// leaves through the unspawn volume.
	/// </summary>
	[Fact]
	public void BodyShotIntoTheWaterGivesTheHiddenBodyBonus()
	{
		Level.Start(2, 3, () =>
		{
			GameDriver.Find("Root_2").GetComponent<WaypointRoot>().hardSoldierProbability = 0;
			foreach (WaypointNode pNode in GameDriver.Find("Root_2").GetComponentsInChildren<WaypointNode>())
			{
				pNode.StopChance = 100.0f;
				pNode.StopAverageTime = 60.0f;
			}
		});
		Enemy pGuard = Level.Patrol("Root_2");
		float fStartZ = Level.Head(pGuard).z;
		Level.ScopeAndZoom();
		Level.ShootAt(pGuard.transform.Find("spine").position);
		GameDriver.Do("wait 1");
		Assert.True(pGuard.IsDead);
		Assert.True(Level.Head(pGuard).z > fStartZ);
		Assert.Equal(GameManager.BODY_KILL_POINTS + GameManager.HIDE_BODY_POINTS, GameDriver.Game.CurrentPoints);
		Assert.Equal("+300", GameDriver.Text("GameHUD/Bonus/tfBonus"));
		Assert.True(Level.Active("GameHUD/HiddenBodyFlyer"));
		GameDriver.Do("wait 1.5");
		Assert.False(pGuard.gameObject.activeSelf);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A shot barrel bursts: the guard in its smoke dies for the leave-no-trace bonus, one farther off hears it.
	/// </summary>
	[Fact]
	public void ShotBarrelChokesTheGuardBesideItAndAlertsOneFartherOff()
	{
		Level.Start();
		Enemy pChoked = Level.Patrol("Root_0");
		Enemy pHearing = GameDriver.Guard("Guard_Walled");
		// On its patrol's near side 2 m from the barrel, and a guard 10 m from it.
		pChoked.transform.position = new Vector3(-16.0f, 0.0f, 43.0f);
		pHearing.transform.position = new Vector3(-14.0f, 0.0f, 33.0f);
		Vector3 kBarrel = GameDriver.Find("Barrel").transform.position;
		Level.ScopeAndZoom();
		Level.ShootAt(kBarrel);
		GameDriver.Do("wait 0.3");
		Assert.True(pChoked.IsDead);
		Assert.Equal(GameManager.NO_TRACE_KILL_POINTS, GameDriver.Game.CurrentPoints);
		Assert.Equal("LEAVE NO TRACE +400", GameDriver.Text("GameHUD/Bonus/tfBonus"));
		Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(pHearing));
		Assert.True((pHearing.SuspiciousPos - kBarrel).magnitude < 0.5f);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Holding space slows the guards to a quarter while the focus bar drains; the empty bar ends it
	/// though space is held.
	/// </summary>
	[Fact]
	public void SpaceRunsBulletTimeWhileTheBarLasts()
	{
		Level.Start(0, 0, () =>
		{
			foreach (WaypointNode pNode in GameDriver.Find("Root_0").GetComponentsInChildren<WaypointNode>())
			{
				pNode.StopChance = 0.0f;
			}
		});
		Transform pBar = GameDriver.Find("GameHUD/FocusMeter/BulletTimeBar").transform;
		float fFullBar = pBar.localScale.x;
		Enemy pGuard = Level.Patrol("Root_0");
		GameDriver.Do("hold Space", "wait 2");
		Assert.True(GameDriver.Game.BulletTimeOn);
		Assert.True(Level.Active("GameHUD/BulletTimeEffect"));
		Assert.Equal(60.0f, GameDriver.Game.BulletTimeValue, 1.0f);
		Assert.Equal(fFullBar * GameDriver.Game.BulletTimeValue / 100.0f, pBar.localScale.x, 0.001f);
		float fSlow = Walked(pGuard);
		GameDriver.Do("wait 2.6");
		Assert.False(GameDriver.Game.BulletTimeOn);
		Assert.False(Level.Active("GameHUD/BulletTimeEffect"));
		Assert.Equal(0.0f, pBar.localScale.x);
		Assert.Equal(0.25f, fSlow / Walked(pGuard), 0.02f);
		GameDriver.Do("release Space");
		Assert.Empty(GameDriver.Errors());
	}

	static float Walked(Enemy pGuard)
	{
		float fPath = 0.0f;
		for (int i = 0; i < 30; i++)
		{
			Vector3 kFrom = pGuard.transform.position;
			EngineHost.Frame();
			fPath += (pGuard.transform.position - kFrom).magnitude;
		}
		return fPath;
	}

	/// <summary>
	/// P pauses: the popup comes up, the clock and the guards stand still and the music drops; resume
	/// carries on.
	/// </summary>
	[Fact]
	public void PPausesTheMissionUntilResume()
	{
		Level.Start();
		AudioSource pMusic = Array.Find(GameDriver.Find("GameManagers").GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "music");
		GameDriver.Do("press P", "wait 0.1");
		Assert.Equal(GameManager.GameStates.Paused, GameDriver.Game.GameState);
		Assert.Equal("PopupPause", GameDriver.Game.uiManager.FrontPopup.name);
		Assert.Equal(0.1f, pMusic.volume, 0.001f);
		float fClock = TimeManager.Instance.MasterSource.TotalTime;
		string strTime = GameDriver.Text("GameHUD/tfTimeLeft");
		Vector3 kPatrol = Level.Patrol("Root_0").transform.position;
		GameDriver.Do("wait 2");
		Assert.Equal(fClock, TimeManager.Instance.MasterSource.TotalTime);
		Assert.Equal(strTime, GameDriver.Text("GameHUD/tfTimeLeft"));
		Assert.Equal(kPatrol, Level.Patrol("Root_0").transform.position);

		GameDriver.Do("click PopupPause/btResume", "wait 0.1");
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		Assert.True(TimeManager.Instance.MasterSource.TotalTime > fClock);
		Assert.Equal(0.35f, pMusic.volume, 0.001f);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// With every guard down the boss's vehicle sets off under its own camera scene, then the boss timer runs.
	/// Killing the boss completes the stage; letting the vehicle run its course (on the game's time, not
	/// a pause's) fails it.
	/// </summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LastGuardDownBringsTheBoss(bool bKillBoss)
	{
		Level.Start();
		// The others are put down directly; the last one falls to a head shot.
		foreach (Enemy pGuard in GameDriver.Game.Enemies)
		{
			if (pGuard.name != "Guard_Front")
			{
				pGuard.Damage(100);
			}
		}
		GameDriver.ScopeIn();
		GameDriver.Shoot();
		GameDriver.Do("wait 3");
		Assert.Equal(GameManager.GameStates.BossScene, GameDriver.Game.GameState);
		Animation pVehicle = GameDriver.Find("BossVehicle").GetComponent<Animation>();
		Assert.True(pVehicle.IsPlaying("boss_vehicle"));
		Assert.Equal(0.8f, pVehicle["boss_vehicle"].speed);
		Assert.True(GameDriver.Find("GameCameraView").GetComponent<Animation>().IsPlaying("camera_boss_harbour1"));
		Assert.Equal("KILL THE BOSS!", GameDriver.Text("GameHUD/AlertBoss/tfKillTheBoss"));
		Level.WaitUntil(() => GameDriver.Game.GameState == GameManager.GameStates.Playing, 3.1f);
		GameDriver.Do("wait 0.1");
		Assert.Equal("00:59", GameDriver.Text("GameHUD/tfTimeLeft"));

		if (bKillBoss)
		{
			// Past the guard's combo time.
			GameDriver.Do("wait 1");
			Level.ScopeAndZoom();
			Level.ShootAt(Level.Head(GameDriver.Guard("Boss")));
			GameDriver.Do("wait 3.5");
			Assert.Equal(GameManager.GameOverTypes.COMPLETED, GameDriver.Game.GameOverType);
			Assert.Equal(GameManager.HEADSHOT_KILL_POINTS + GameManager.BOSS_HEADSHOT_KILL_POINTS, GameDriver.Game.CurrentPoints);
			Assert.True(Level.Active("RewardPositive"));
		}
		else
		{
			// Not while the game is paused.
			GameDriver.Do("press P");
			Level.WaitLong(60.0f);
			GameDriver.Do("click PopupPause/btResume", "wait 0.1");
			Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
			Level.WaitLong(48.0f);
			Assert.Equal(GameManager.GameOverTypes.COMPLETED_NO_BOSS, GameDriver.Game.GameOverType);
			Assert.Equal("The target got away", Reason());
		}
		Assert.Equal("RewardPage", GameDriver.Game.uiManager.ActivePageName);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The stage timer turns red in its last ten seconds, and its end fails the mission OUT_OF_TIME.
	/// </summary>
	[Fact]
	public void StageTimerRunningOutFailsTheMission()
	{
		Level.Start(2);
		Level.WaitLong(170.0f);
		Assert.Equal("00:09", GameDriver.Text("GameHUD/tfTimeLeft"));
		Assert.Equal(Color.red, GameDriver.Find("GameHUD/tfTimeLeft").GetComponent<UITextField>().AppliedColor);
		Level.WaitLong(10.0f);
		Assert.Equal(GameManager.GameOverTypes.OUT_OF_TIME, GameDriver.Game.GameOverType);
		Assert.Equal("RewardPage", GameDriver.Game.uiManager.ActivePageName);
		Assert.Equal("You ran out of time", Reason());
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// An alerted guard drains what stealth is left; at none the mission fails DISCOVERED.
	/// </summary>
	[Fact]
	public void LosingAllStealthFailsTheMission()
	{
		Level.Start();
		// Most of the stealth already lost, and a guard alerted directly.
		Player.Stealth = 6.0f;
		GameDriver.Guard("Guard_Front").State = (int)Enemy.States.ALERT;
		GameDriver.Do("wait 1.5");
		Assert.Equal(GameManager.GameOverTypes.DISCOVERED, GameDriver.Game.GameOverType);
		Assert.Equal("RewardPage", GameDriver.Game.uiManager.ActivePageName);
		Assert.Equal("You have been discovered", Reason());
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The harbour's rain stands 5 units in front of the scope camera once the player scopes in, and
	/// turns with it.
	/// </summary>
	[Fact]
	public void HarbourRainStaysInFrontOfTheScopeCamera()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		GameDriver.ScopeIn();
		GameDriver.Do("move 10 0", "wait 0.5");
		Transform pScope = GameDriver.Find("ScopeCamera").transform;
		Transform pRain = GameDriver.Find("Level/Rain").transform;
		Assert.True(pRain.GetComponent<RainController>().isActive);
		Assert.Equal(0.0f, Vector3.Distance(pScope.position + pScope.forward * 5.0f, pRain.position), 2);
		Assert.Empty(GameDriver.Errors());
	}
}
