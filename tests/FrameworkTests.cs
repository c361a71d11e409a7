using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The master clock (pause, slow motion) and the state machines that run on it: guards, the
/// player's camera, the bullet camera; the easing of the camera moves and the HUD time text.
/// </summary>
public class FrameworkTests
{
	static TimeSource Clock
	{
		get { return TimeManager.Instance.MasterSource; }
	}

	/// <summary>
	/// Runs frames until the master clock reaches fTime.
	/// </summary>
	static void Until(float fTime)
	{
		for (int i = 0; i < 20000 && Clock.TotalTime < fTime; i++)
		{
			EngineHost.Frame();
		}
		Assert.True(Clock.TotalTime >= fTime);
	}

	/// <summary>
	/// Runs frames until pDone holds; returns the master time of that frame.
	/// </summary>
	static float RunUntil(Func<bool> pDone)
	{
		for (int i = 0; i < 1000 && !pDone(); i++)
		{
			EngineHost.Frame();
		}
		Assert.True(pDone());
		return Clock.TotalTime;
	}

	static Func<bool> Is(Enemy pGuard, Enemy.States eState)
	{
		return () => GameDriver.State(pGuard) == eState;
	}

	static PlayerCameraController.States CameraState(PlayerCameraController pController)
	{
		return (PlayerCameraController.States)pController.State;
	}

	static void AssertNear(float fExpected, float fActual)
	{
		Assert.InRange(fActual, fExpected - 0.01f, fExpected + 0.01f);
	}

	/// <summary>
	/// A near miss makes a normal guard suspicious 0.35 s later; five seconds without a fresh
	/// alarm calm it down.
	/// </summary>
	[Fact]
	public void NearMissMakesGuardSuspiciousUntilFiveQuietSeconds()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		Enemy pGuard = GameDriver.Guard("Guard_Front");
		float fShot = Clock.TotalTime;
		pGuard.OnBulletNearMiss(fShot);

		Until(fShot + 0.3f);
		Assert.Equal(Enemy.States.NORMAL, GameDriver.State(pGuard));
		float fSuspicious = RunUntil(Is(pGuard, Enemy.States.SUSPICIOUS));
		Assert.InRange(fSuspicious, fShot + 0.35f, fShot + 0.4f);
		Assert.Equal("X 1", GameDriver.Text("tfNumSuspicious"));

		Until(fSuspicious + 4.9f);
		Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(pGuard));
		Until(fSuspicious + 5.1f);
		Assert.Equal(Enemy.States.NORMAL, GameDriver.State(pGuard));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Kept suspicious by fresh alarms from a dead guard, a guard turns alert after six seconds of
	/// suspicion, eight when it grew suspicious during the flyover.
	/// </summary>
	[Theory]
	[InlineData(false, 6.0f)]
	[InlineData(true, 8.0f)]
	public void SuspicionTurnsToAlertAfterSixSeconds(bool bFlyover, float fEscalation)
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/btPlay", "click BriefingPage/btContinue", "wait 1");
		if (!bFlyover)
		{
			GameDriver.Do("click PopupTutorial/btPlay");
		}
		Enemy pGuard = GameDriver.Guard("Guard_Front");
		pGuard.OnBulletNearMiss(Clock.TotalTime);
		float fSuspicious = RunUntil(Is(pGuard, Enemy.States.SUSPICIOUS));
		if (bFlyover)
		{
			Assert.Equal(GameManager.GameStates.Slideshow, GameDriver.Game.GameState);
			GameDriver.Do("click PopupTutorial/btPlay");
		}
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		Enemy pDead = GameDriver.Guard("Guard_Walled");
		pDead.Damage(100);

		for (float f = 3.0f; f < fEscalation; f += 3.0f)
		{
			Until(fSuspicious + f);
			pGuard.SendMessage("NotifyAlert", pDead);
		}
		Until(fSuspicious + fEscalation - 0.1f);
		Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(pGuard));
		Until(fSuspicious + fEscalation + 0.1f);
		Assert.Equal(Enemy.States.ALERT, GameDriver.State(pGuard));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// While the game is paused the master clock stands still: guards keep their state and place,
	/// the stage timer holds; after Resume the suspicion runs out on play time only.
	/// </summary>
	[Fact]
	public void PauseHoldsGuardsAndStageTimer()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		Enemy pGuard = GameDriver.Guard("Guard_Front");
		Enemy pPatrol = GameDriver.Guard("Enemy_soldier_1");
		pGuard.OnBulletNearMiss(Clock.TotalTime);
		float fSuspicious = RunUntil(Is(pGuard, Enemy.States.SUSPICIOUS));
		Until(fSuspicious + 2.0f);

		GameDriver.Do("press P");
		float fPaused = Clock.TotalTime;
		string strTime = GameDriver.Text("tfTimeLeft");
		Vector3 vPatrol = pPatrol.transform.position;
		GameDriver.Do("wait 4");
		Assert.True(GameDriver.Game.uiManager.IsPopupInStack("PopupPause"));
		Assert.Equal(fPaused, Clock.TotalTime);
		Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(pGuard));
		Assert.Equal(vPatrol, pPatrol.transform.position);
		Assert.Equal(strTime, GameDriver.Text("tfTimeLeft"));

		GameDriver.Do("click PopupPause/btResume");
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		Until(fSuspicious + 4.9f);
		Assert.Equal(Enemy.States.SUSPICIOUS, GameDriver.State(pGuard));
		Assert.NotEqual(vPatrol, pPatrol.transform.position);
		Until(fSuspicious + 5.1f);
		Assert.Equal(Enemy.States.NORMAL, GameDriver.State(pGuard));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Left click scopes in over 0.54 s on an in-out cubic, the scope shows and the radar layer is
	/// hidden; a reload with a full clip re-enters the scope (exit, then enter) and keeps it hidden;
	/// right click scopes out over 0.5 s on an out cubic.
	/// </summary>
	[Fact]
	public void ScopeInAndOutFollowTheirCurves()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		PlayerCameraController pController = GameDriver.Find("PlayerCamera").GetComponent<PlayerCameraController>();
		Camera pView = pController.GetComponent<Camera>();
		int iRadar = 1 << LayerMask.NameToLayer("RADAR");
		Assert.Equal(60.0f, pView.fieldOfView);

		GameDriver.Do("mousedown 0");
		float fIn = Clock.TotalTime;
		Assert.Equal(PlayerCameraController.States.NormalToAim, CameraState(pController));
		GameDriver.Do("mouseup 0");
		Until(fIn + 0.15f);
		float d = (Clock.TotalTime - fIn) * 1.85f;
		AssertNear(60.0f - 40.0f * 4.0f * d * d * d, pView.fieldOfView);
		Until(fIn + 0.5f);
		Assert.Equal(PlayerCameraController.States.NormalToAim, CameraState(pController));
		Assert.Null(GameObject.Find("Lens"));
		Until(fIn + 0.6f);
		Assert.Equal(PlayerCameraController.States.Aim, CameraState(pController));
		GameDriver.Find("Lens");
		Assert.Equal(20.0f, pView.fieldOfView);
		Assert.Equal(0, pView.cullingMask & iRadar);

		GameDriver.Do("press R");
		Assert.Equal(PlayerCameraController.States.Aim, CameraState(pController));
		Assert.Equal(0, pView.cullingMask & iRadar);

		GameDriver.Do("mousedown 1");
		float fOut = Clock.TotalTime;
		Assert.Equal(PlayerCameraController.States.AimToNormal, CameraState(pController));
		Assert.Equal(iRadar, pView.cullingMask & iRadar);
		Assert.Null(GameObject.Find("Lens"));
		GameDriver.Do("mouseup 1");
		Until(fOut + 0.2f);
		d = 1.0f - (Clock.TotalTime - fOut) * 2.0f;
		AssertNear(20.0f + 40.0f * (1.0f - d * d * d), pView.fieldOfView);
		Until(fOut + 0.45f);
		Assert.Equal(PlayerCameraController.States.AimToNormal, CameraState(pController));
		Until(fOut + 0.55f);
		Assert.Equal(PlayerCameraController.States.Normal, CameraState(pController));
		Assert.Equal(60.0f, pView.fieldOfView);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// R in the scope after a shot lowers the weapon for the weapon's reload time, refills the
	/// HUD's clip, then raises the weapon over 0.67 s back to the normal view.
	/// </summary>
	[Fact]
	public void ReloadTakesTheWeaponsReloadTime()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		PlayerCameraController pController = GameDriver.Find("PlayerCamera").GetComponent<PlayerCameraController>();
		Transform pClip = GameDriver.Find("Bullets1").transform;
		Func<int> pShown = () =>
		{
			int iShown = 0;
			for (int i = 0; i < GameManager.CurrentWeapon.StatAmmo; i++)
			{
				iShown += pClip.FindChild("Bullet_" + i).gameObject.activeSelf ? 1 : 0;
			}
			return iShown;
		};
		GameDriver.ScopeIn();
		GameDriver.Do("move 0 100", "wait 0.2");
		GameDriver.Shoot();
		GameDriver.Do("wait 0.2");
		Assert.Equal(4, pShown());

		GameDriver.Do("press R");
		float fReload = Clock.TotalTime;
		float fReloadTime = GameManager.CurrentWeapon.ReloadTime;
		Assert.Equal(PlayerCameraController.States.AimToReload, CameraState(pController));
		Assert.Equal("RELOADING...", GameDriver.Text("tfReload"));
		Until(fReload + fReloadTime - 0.05f);
		Assert.Equal(PlayerCameraController.States.AimToReload, CameraState(pController));
		Assert.Equal(4, pShown());
		float fRaise = RunUntil(() => CameraState(pController) == PlayerCameraController.States.ReloadToAim);
		Assert.InRange(fRaise, fReload + fReloadTime, fReload + fReloadTime + 0.02f);
		Assert.Equal(5, pShown());

		Until(fRaise + 0.62f);
		Assert.Equal(PlayerCameraController.States.ReloadToAim, CameraState(pController));
		Until(fRaise + 0.72f);
		Assert.Equal(PlayerCameraController.States.Normal, CameraState(pController));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The head-shot bullet camera slows the master clock to 7.5 % for 0.15 s of it per 350 units
	/// of shot; the rest of the follow and the game after it run at normal speed.
	/// </summary>
	[Fact]
	public void HeadShotFollowSlowsTheClockByShotDistance()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		GameDriver.ScopeIn();
		GameDriver.Shoot();
		RunUntil(() => GameDriver.Game.GameState == GameManager.GameStates.FollowBullet);
		Bullet pBullet = UnityEngine.Object.FindObjectOfType<Bullet>();
		float fEnd = pBullet.StartTime + 0.15f * (pBullet.StartPos - pBullet.EnemyHeadShoot.transform.position).magnitude / 350.0f;

		int iSlowFrames = 0;
		for (; Clock.TotalTime < fEnd; iSlowFrames++)
		{
			Assert.Equal(0.075f, Clock.TimeScale);
			AssertNear(EngineHost.FrameLength * 0.075f, Clock.DeltaTime);
			EngineHost.Frame();
		}
		Assert.InRange(iSlowFrames, 2, 100);
		Assert.Equal(1.0f, Clock.TimeScale);
		EngineHost.Frame();
		AssertNear(EngineHost.FrameLength, Clock.DeltaTime);
		Assert.Equal(GameManager.GameStates.FollowBullet, GameDriver.Game.GameState);

		GameDriver.Do("wait 3");
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		Assert.True(GameDriver.Guard("Guard_Front").IsDead);
		Assert.Equal(1.0f, Clock.TimeScale);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The HUD shows the stage time left as minutes and seconds counting down on the master clock.
	/// </summary>
	[Fact]
	public void StageTimeTextCountsDownInMinutesAndSeconds()
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/btPlay", "click BriefingPage/btContinue", "wait 1", "click PopupTutorial/btPlay");
		float fStart = Clock.TotalTime;
		UITextField pTime = GameDriver.Find("tfTimeLeft").GetComponent<UITextField>();
		Assert.Equal("04:59", pTime.text);
		try
		{
			EngineHost.FrameLength = 0.1f;
			Until(fStart + 59.75f);
			Assert.Equal("04:00", pTime.text);
			Until(fStart + 60.25f);
			Assert.Equal("03:59", pTime.text);
		}
		finally
		{
			EngineHost.FrameLength = 1.0f / 60.0f;
		}
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A dead guard's body in the water pays the hide bonus unless the guard was alert when it died:
	/// the rule reads the state before death.
	/// </summary>
	[Theory]
	[InlineData(false, 300)]
	[InlineData(true, 0)]
	public void HiddenBodyPaysUnlessGuardDiedAlert(bool bAlerted, int iPoints)
	{
		GameDriver.Start();
		GameDriver.StartMission();
		Enemy pGuard = GameDriver.Guard("Guard_Front");
		if (bAlerted)
		{
			pGuard.OnBulletNearMiss(Clock.TotalTime);
			float fSuspicious = RunUntil(Is(pGuard, Enemy.States.SUSPICIOUS));
			Until(fSuspicious + 1.1f);
			pGuard.OnBulletNearMiss(Clock.TotalTime);
			RunUntil(Is(pGuard, Enemy.States.ALERT));
		}
		pGuard.Damage(100);
		pGuard.SendMessage("OnWaterHit");
		Assert.Equal(Enemy.States.VOID, GameDriver.State(pGuard));
		EngineHost.Frame();
		Assert.Equal(iPoints.ToString(), GameDriver.Text("tfScore"));
		Assert.Empty(GameDriver.Errors());
	}
}
