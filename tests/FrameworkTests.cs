using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The master clock and the guards' state machine that runs on it: suspicion, alert and the
/// hidden-body rule.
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
	/// A dead guard's body in the water pays no hide bonus when the guard was alert as it died: the
	/// rule reads the state before death.
	/// </summary>
	[Fact]
	public void HiddenBodyPaysNothingWhenGuardDiedAlert()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		Enemy pGuard = GameDriver.Guard("Guard_Front");
		pGuard.OnBulletNearMiss(Clock.TotalTime);
		float fSuspicious = RunUntil(Is(pGuard, Enemy.States.SUSPICIOUS));
		Until(fSuspicious + 1.1f);
		pGuard.OnBulletNearMiss(Clock.TotalTime);
		RunUntil(Is(pGuard, Enemy.States.ALERT));
		pGuard.Damage(100);
		pGuard.SendMessage("OnWaterHit");
		Assert.Equal(Enemy.States.VOID, GameDriver.State(pGuard));
		EngineHost.Frame();
		Assert.Equal("0", GameDriver.Text("tfScore"));
		Assert.Empty(GameDriver.Errors());
	}
}
