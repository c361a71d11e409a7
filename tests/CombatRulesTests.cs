using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the shooting and the guards rest on: damage, combo, stealth, reload, tagging.
/// </summary>
public class CombatRulesTests
{
	/// <summary>
	/// Chest hits take 50 x the weapon's damage from simple guards and 35 x from soldiers, leg hits 35 x;
	/// a killing body hit pays the body-kill points.
	/// </summary>
	[Theory]
	[InlineData(0, Enemy.EnemyClass.SIMPLE, "spine", 25, 0)]
	[InlineData(0, Enemy.EnemyClass.SIMPLE, "leg_L", 48, 0)]
	[InlineData(0, Enemy.EnemyClass.SOLDIER, "spine", 48, 0)]
	[InlineData(3, Enemy.EnemyClass.SIMPLE, "spine", 0, GameManager.BODY_KILL_POINTS)]
	public void DamageFollowsBodyPartClassAndWeapon(int iWeapon, Enemy.EnemyClass eClass, string strPart, int iHealth, int iPoints)
	{
		Level.Start(0, iWeapon);
		Enemy pGuard = GameDriver.Guard("Guard_Front");
		// Of the case's class, and farther off, where the view reaches its legs.
		pGuard.enemyClass = eClass;
		pGuard.transform.position = new Vector3(0.0f, 0.0f, 30.0f);
		Level.ScopeAndZoom();
		Level.ShootAt(pGuard.transform.Find(strPart).position);
		GameDriver.Do("wait 0.3");
		Assert.Equal(iHealth, pGuard.Health);
		Assert.Equal(iHealth > 0 ? Enemy.States.HITTED : Enemy.States.DEAD, GameDriver.State(pGuard));
		Assert.Equal(iPoints, GameDriver.Game.CurrentPoints);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Kills multiply their points by the combo, which stops at 5 and drops back to 1 five seconds after
	/// the last kill.
	/// </summary>
	[Fact]
	public void ComboMultipliesUpToFiveAndRunsOut()
	{
		Level.Start();
		// Raised directly, as five quick kills would.
		for (int i = 0; i < 5; i++)
		{
			GameDriver.Game.IncreaseCombo();
		}
		Assert.Equal(5, GameDriver.Game.ComboCounter);
		Assert.True(Level.Active("GameHUD/Combo/Combo_x5"));
		GameDriver.ScopeIn();
		GameDriver.Shoot();
		GameDriver.Do("wait 3");
		Assert.Equal(5 * GameManager.HEADSHOT_KILL_POINTS, GameDriver.Game.CurrentPoints);
		Assert.Equal(5, GameDriver.Game.ComboCounter);
		GameDriver.Do("wait 2.5");
		Assert.Equal(1, GameDriver.Game.ComboCounter);
		Assert.False(Level.Active("GameHUD/Combo"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The stealth starts full less the difficulty's adjustment, which every change adds again; an alert
	/// costs 4 and each 0.2 s of it 0.4 more and one more alert counted.
	/// </summary>
	[Theory]
	[InlineData(0, 0.0f)]
	[InlineData(2, -0.5f)]
	public void AlertsCountAndDrainTheStealth(int iDifficulty, float fAdjustment)
	{
		Level.Start(iDifficulty);
		Assert.Equal(100.0f + fAdjustment, Player.Stealth);
		// Behind the wall, so its alert spreads to no one.
		GameDriver.Guard("Guard_Walled").State = (int)Enemy.States.ALERT;
		Assert.Equal(100.0f + 2 * fAdjustment - 4.0f, Player.Stealth, 3);
		Assert.Equal("X 1", GameDriver.Text("GameHUD/tfNumAlerts"));
		GameDriver.Do("wait 1");
		int iAlerts = Player.NumAlerts;
		Assert.InRange(iAlerts, 5, 6);
		Assert.Equal(100.0f + (iAlerts + 1) * fAdjustment - 4.0f - 0.4f * (iAlerts - 1), Player.Stealth, 3);
		Assert.Equal("X " + iAlerts, GameDriver.Text("GameHUD/tfNumAlerts"));
		Assert.Equal(Enemy.States.NORMAL, GameDriver.State(GameDriver.Guard("Guard_Front")));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// R outside the scope does nothing; a click on the empty clip in the scope reloads instead of firing.
	/// </summary>
	[Fact]
	public void EmptyClipReloadsOnAClickAndROnlyInTheScope()
	{
		Level.Start();
		// An empty clip, set directly.
		Player.Bullets = 0;
		PlayerCameraController pController = GameDriver.Find("PlayerCamera").GetComponent<PlayerCameraController>();
		GameDriver.Do("press R", "wait 0.1");
		Assert.Equal((int)PlayerCameraController.States.Normal, pController.State);
		Assert.False(Level.Active("GameHUD/tfReload"));
		GameDriver.ScopeIn();
		GameDriver.Shoot();
		GameDriver.Do("wait 0.1");
		Assert.Equal((int)PlayerCameraController.States.AimToReload, pController.State);
		Assert.Equal("RELOADING...", GameDriver.Text("GameHUD/tfReload"));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Bullet>());
		GameDriver.Do("wait 2.5");
		Assert.Equal(5, Player.Bullets);
		Assert.False(GameDriver.Guard("Guard_Front").IsDead);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// On hard the radar shows a guard only once tagged: held near the scope's centre, in sight of the
	/// player, for over a second. A body between them does not hide the player, whatever the order of
	/// the ray's hits.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void HardRadarShowsOnlyGuardsTaggedInTheScope(bool bBodyBetween)
	{
		Level.Start(2);
		if (bBodyBetween)
		{
			GameObject pBody = new GameObject("Body");
			pBody.tag = ProjectSettings.TAG_HUMAN;
			pBody.transform.position = new Vector3(0.0f, 6.85f, 10.0f);
			pBody.AddComponent<SphereCollider>().radius = 0.5f;
		}
		foreach (EnemyRadar pRadar in UnityEngine.Object.FindObjectsOfType<EnemyRadar>())
		{
			Assert.False(pRadar.GetComponent<SpriteRenderer>().enabled);
		}
		GameDriver.ScopeIn();
		GameDriver.Do("wait 1.5");
		foreach (Enemy pGuard in GameDriver.Game.Enemies)
		{
			Assert.Equal(pGuard.name == "Guard_Front", pGuard.isTagged);
		}
		Assert.Single(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(), r => r.enabled && r.GetComponent<EnemyRadar>() != null);
		Assert.True(Level.Radar(GameDriver.Guard("Guard_Front")).enabled);
		Assert.Equal("radar_arrow", Level.Radar(GameDriver.Guard("Guard_Front")).sprite.name);
		Assert.Empty(GameDriver.Errors());
	}
}
