/*
 * Drives the player's shooting, reloading and scope view, and holds static stats (accuracy,
 * stealth, speed) and alert counters that are mirrored to the HUD. A shot goes from Shoot to
 * ShootCouroutine, which checks reload and fire-rate timing, spends a bullet, and records for each
 * live enemy near the line of fire the time and position at which the bullet would reach it. After
 * two fixed-update steps, PredictShoot raycasts at those positions to detect a headshot, spawns
 * the bullet with that result and notifies GameManager. Reload stamps m_fReloadTimer, and Update
 * completes the reload once the weapon's reload time has elapsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
	public GameObject[] BulletPrefab;
	public GameObject[] Weapons;
	/// <summary>
	/// Rounds left in the magazine, stored statically. Start sets it to 0, each fired shot
	/// decrements it, and the HUD is refreshed from it.
	/// </summary>
	public static int Bullets;

	/// <summary>
	/// Negative means no reload is running; otherwise it holds the TotalTime at which Reload was
	/// called.
	/// </summary>
	private float m_fReloadTimer = -1.0f;
	/// <summary>
	/// TotalTime of the last fired shot, used for the fire-rate check; it is -1 after an
	/// empty-magazine attempt.
	/// </summary>
	private float m_fLastShotTime = -1.0f;

	private Camera m_pPlayerCamera;
	private Camera m_pScopeCamera;
	private PlayerCameraController m_pCameraController;
	private GameObject m_pLens;
	private GameObject m_pCrosshair;
	private GameObject m_pBulletSpawnPoint;
	private DepthOfField m_pDepthOfFieldEffect;

	public Camera ScopeCamera
	{
		get 
		{ 
			return m_pScopeCamera; 
		}
	}

	public Camera PlayerCamera
	{
		get
		{
			return m_pPlayerCamera;
		}
	}

	private static int ms_iAccuracy;
	private static float ms_fStealth;
	private static int ms_iSpeed;
	private static int ms_iNumSuspicious;
	private static int ms_iNumAlerts;

	/// <summary>
	/// Extra seconds added to the weapon's ReloadTime; reset to 0 whenever a reload completes.
	/// </summary>
	private float m_fReloadPenalty = 0.0f;

	/// <summary>
	/// Difficulty offset applied only by the Stealth setter; any difficulty not listed gives 0.
	/// </summary>
	public static float Adjustment()
	{
		if (GameManager.Instance.GameDifficulty == GameManager.Difficulty.EASY)
		{
			return 0.0f;
		}
		else if (GameManager.Instance.GameDifficulty == GameManager.Difficulty.MEDIUM)
		{
			return -0.25f;
		}
		else if (GameManager.Instance.GameDifficulty == GameManager.Difficulty.HARD)
		{
			return -0.5f;
		}
		else return 0.0f;
	}

	public static int Accuracy 
	{ 
		get 
		{ 
			return ms_iAccuracy; 
		} 
		set 
		{ 
			ms_iAccuracy = GetClampedValue(value); 
		} 
	}

	public static float Stealth
	{
		get
		{
			return ms_fStealth;
		}
		set
		{	
            // The offset is applied before clamping, so Reset's 100 becomes 99.75 on MEDIUM and
            // 99.5 on HARD.
            ms_fStealth = GetClampedValue(value + Adjustment());
		}
	}

	public static int Speed
	{
		get
		{
			return ms_iSpeed;
		}
		set
		{
			ms_iSpeed = GetClampedValue(value);
		}
	}

	public static int NumSuspicious
	{
		get
		{
			return ms_iNumSuspicious;
		}
		set
		{
			ms_iNumSuspicious = value;
			GameManager.Instance.gameHUD.NumSuspiciousText.text = "X " + ms_iNumSuspicious;
		}
	}

	public static int NumAlerts
	{
		get
		{
			return ms_iNumAlerts;
		}
		set
		{
			ms_iNumAlerts = value;
			GameManager.Instance.gameHUD.NumAlertsText.text = "X " + ms_iNumAlerts;
		}
	}

	public GameObject Lens
	{
		get
		{
			return m_pLens;
		}
	}

	/// <summary>
	/// Clamps to 0..100; for example, Accuracy at 2 minus 3 gives -1, which is stored as 0.
	/// </summary>
	static int GetClampedValue(int iValue)
	{
		if (iValue > 100)
		{
			return 100;
		}
		else if (iValue < 0)
		{
			return 0;
		}

		return iValue;
	}

	static float GetClampedValue(float fValue)
	{
		if (fValue > 100)
		{
			return 100;
		}
		else if (fValue < 0)
		{
			return 0;
		}
		
		return fValue;
	}

	/// <summary>
	/// Restores the stats to their maximum; Stealth still goes through the difficulty offset.
	/// </summary>
	public void Reset()
	{
		Accuracy = 100;
		Stealth = 100.0f;
		Speed = 100;
	}

	/// <summary>
	/// Set when a shot is fired and consumed by PredictShoot, which only spawns a bullet while it
	/// is true.
	/// </summary>
	public bool shootFrame;
	private List<ShootOnEnemyPrediction> shootOnEnemyPredictionList;
	private GameManager gameManager;

	/// <summary>
	/// One enemy's predicted interception: the bullet's position and velocity at the time t it
	/// would reach that enemy.
	/// </summary>
	private class ShootOnEnemyPrediction {
		public Enemy enemy;
		public Vector3 bulletPredictedPos;
		public Vector3 bulletPredictedVel;
	}

	void Start()
	{
		gameManager = GameManager.Instance;
		shootOnEnemyPredictionList = new List<ShootOnEnemyPrediction> ();
		shootFrame = false;

		int iNumWeapons = Weapons.Length;
		
		for (int i = 0; i < iNumWeapons; ++i)
		{
			// Weapons and their direct children are drawn on the "RadarTags" sorting layer at
			// order 1.
			Weapons[i].renderer.sortingLayerName = "RadarTags";
			Weapons[i].renderer.sortingOrder = 1;

			for (int w = 0; w < Weapons[i].transform.childCount; w++)
			{
				Weapons[i].transform.GetChild(w).gameObject.renderer.sortingLayerName = "RadarTags";
				Weapons[i].transform.GetChild(w).gameObject.renderer.sortingOrder = 1;
			}

			// Only the weapon whose index equals the current WeaponID stays active.
			Weapons[i].SetActive(GameManager.CurrentWeapon.WeaponID == i);
		}

		Bullets = 0;
		m_pPlayerCamera = GameObject.Find("PlayerCamera").GetComponent<Camera>();
		m_pScopeCamera = GameObject.Find("ScopeCamera").GetComponent<Camera>();
		m_pCameraController = m_pPlayerCamera.GetComponent<PlayerCameraController>();
		m_pLens = GameObject.Find("Lens").gameObject;
		m_pCrosshair = GameObject.Find("Crosshair").gameObject;
		m_pBulletSpawnPoint = GameObject.Find("BulletSpawnPoint").gameObject;

		// Runs after the cameras and scene objects are found.
		Reset();
	}

	public void Shoot()
	{
		StartCoroutine("ShootCouroutine");
	}

	Vector3 debugStart1;
	Vector3 debugEnd1;
	Vector3 debugStart2;
	Vector3 debugEnd2;

	public IEnumerator ShootCouroutine() {
		if (m_fReloadTimer <= 0.0f)
		{
			// Fire-rate gate: at least ShootSpeed seconds must pass since the last shot.
			if ((TimeManager.Instance.MasterSource.TotalTime - m_fLastShotTime) > GameManager.CurrentWeapon.ShootSpeed)
			{
				m_fLastShotTime = -1.0f;

				// Decrements first, so an empty magazine goes to -1 and is reset to 0. The reload
				// is skipped unless the camera is in the Aim state.
				if ((--Bullets) < 0) 
				{
					Bullets = 0;
					GameAudioManager.Instance.PlaySound("out_of_ammo");
					Reload(false);
				}
				else
				{
					Accuracy -= 3;
					m_fLastShotTime = TimeManager.Instance.MasterSource.TotalTime;
					GameAudioManager.Instance.PlaySound(GameManager.CurrentWeapon.ShotSound);
					gameManager.gameHUD.UpdateBullets(Bullets);
					Vector3 shootStartPos = m_pBulletSpawnPoint.transform.position;
					Vector3 shootDir = m_pScopeCamera.transform.forward;

					debugStart1 = shootStartPos;
					debugEnd1 = debugStart1 + shootDir * 1000f;

					// A fresh list each shot, so predictions from an earlier shot are not reused.
					shootOnEnemyPredictionList = new List<ShootOnEnemyPrediction>();

					gameManager.OnPrediction();
					shootFrame = true;
					Enemy[] enemies = gameManager.Enemies;

					foreach (Enemy enemy in enemies) {
						if (enemy == null) {
							continue;
						}

						bool exclude = true;

						GameObject enemyGo = enemy.gameObject;

						if(enemy.IsDead) {
							continue;
						}

						if(!enemy.gameObject.activeSelf) {
							continue;
						}

						float dist = 0f;
						float t = 0.0f;

						// A target that is not moving counts only if it lies within 5 degrees of
						// the aim direction; its flight time is distance divided by BULLET_SPEED.
						if (enemy.Velocity.magnitude <= float.Epsilon) {
							Vector3 shootToEnemy = (enemyGo.transform.position - shootStartPos);
							float angle = Vector3.Angle(shootDir, shootToEnemy.normalized);
							
							//this is for static targets
							if(angle <= 5f) {
								dist = shootToEnemy.magnitude;
								t = dist / Bullet.BULLET_SPEED;
								exclude = false;
							}
						}
						else {
							//this is for moving targets
							Vector3 futurePos;

							// For a moving target, the intercept point comes from ShootUtils. The
							// enemy is kept if, on the horizontal plane, that point lies no more
							// than 2 units beyond where the enemy would travel in time t.
							if(ShootUtils.ShootPosPrediction(shootStartPos, shootDir, enemyGo.transform.position, enemy.Velocity, out futurePos)) {
								dist = (shootStartPos - futurePos).magnitude;
								t = dist / Bullet.BULLET_SPEED;

								Vector3 toFuturePos = futurePos - enemyGo.transform.position;
								toFuturePos.y = 0;

								Vector3 vFlat = enemy.Velocity;
								vFlat.y = 0;

								//if the future pos is close enough
								if(Vector3.Dot(toFuturePos, vFlat.normalized) - 2f < (vFlat.magnitude * t)) {
									exclude = false;
								}
							}
						}

						if(!exclude) {
							enemy.OnPrediciton(t);

							ShootOnEnemyPrediction shootOnEnemyPrediction = new ShootOnEnemyPrediction();
							shootOnEnemyPrediction.enemy = enemy;
							// Bullet position and velocity at time t, fed to the raycast in
							// PredictShoot.
							shootOnEnemyPrediction.bulletPredictedPos = Bullet.PredictBulletPos(shootStartPos, shootDir * Bullet.BULLET_SPEED, t);
							shootOnEnemyPrediction.bulletPredictedVel = Bullet.PredictBulletVel(shootDir * Bullet.BULLET_SPEED, t);
							
							shootOnEnemyPredictionList.Add(shootOnEnemyPrediction);
						}
					}
				}
			}
		}

		// Two fixed steps let physics move the predicted enemies before PredictShoot raycasts.
		// This part runs even when no shot fired; PredictShoot then does nothing, but
		// OnPredictionDone is still called.
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		PredictShoot();
		gameManager.OnPredictionDone();
	}

	private void PredictShoot() {
		//this is after physics, so collisions will be updated
		if(shootFrame) {
			float futureTime = -1f;
			bool isHeadShot = false;
			Enemy enemyHeadShoot = null;
			RaycastHit predictHeadHit = new RaycastHit();

			int headShotCount = 0;
			foreach(ShootOnEnemyPrediction shootOnEnemyPrediction in shootOnEnemyPredictionList) {
				//get the predicted bullet pos
				Vector3 bulletPredictedPos = shootOnEnemyPrediction.bulletPredictedPos;
				Vector3 bulletPredictedNormalizedVel = shootOnEnemyPrediction.bulletPredictedVel.normalized;
				// A 200-unit ray centred on the predicted bullet position, 100 units behind and
				// 100 ahead along its direction, skipping the "Ignore Raycast" and "BulletMiss"
				// layers.
				RaycastHit[] hits = Physics.RaycastAll(
					bulletPredictedPos - bulletPredictedNormalizedVel * 100f, 
					bulletPredictedNormalizedVel, 200f, ~(
						1 << LayerMask.NameToLayer("Ignore Raycast")|
						1 << LayerMask.NameToLayer("BulletMiss")
					));

				RaycastHit origHit = new RaycastHit();
				GameObject go = null;
				float dist = 1000f;
				foreach(RaycastHit hit in hits) {
					GameObject hitGo = hit.collider.transform.gameObject;
					// Keeps the nearest hit that is a human part or an object the bullet does not
					// pass through.
					if(hit.distance < dist) {
						if(	
							gameManager.IsHumanObj(hitGo) ||
							!gameManager.IsPenetratingObj(hitGo)
						) {
							dist = hit.distance;
							go = hitGo;
							origHit = hit;
						}
					}
				}

				// Only the first headshot found is recorded; later predictions are still reset.
				if(go != null && headShotCount == 0)
				{
					if(go.CompareTag("HUMAN"))
					{
						BodyPartData bodyPartData = go.GetComponent<BodyPartData>();
						if(bodyPartData != null)
						{
							Enemy enemy = bodyPartData.EnemyGo.GetComponent<Enemy>();
							if(!enemy.IsDead && go.name.Equals("head"))
							{
								isHeadShot = true;
								//bullet is not spawned yet so add the total time and the distance to the spawning position
								futureTime = TimeManager.Instance.MasterSource.TotalTime + (m_pBulletSpawnPoint.transform.position - bulletPredictedPos).magnitude / Bullet.BULLET_SPEED;
								
								Debug.Log("HEADSHOT ATTEND AT POS " + go.transform.position + " with enemy at pos " + bodyPartData.EnemyGo.transform.position);

								enemyHeadShoot = enemy;
								predictHeadHit = origHit;
								headShotCount++;
							}
						}
					}
				}
				//reset prediction here for all
				shootOnEnemyPrediction.enemy.ResetPrediciton();
			}

			shootOnEnemyPredictionList.Clear();

			// The bullet is spawned whether or not a headshot was predicted, using the prefab at
			// the current WeaponID.
			GameObject bulletGo = Instantiate(BulletPrefab[GameManager.CurrentWeapon.WeaponID],
			                                  m_pBulletSpawnPoint.transform.position,
			                                  m_pScopeCamera.transform.rotation) as GameObject;

			Bullet bullet = bulletGo.GetComponent<Bullet> ();
			bullet.IsHeadShot = isHeadShot;
			bullet.StartPos = bullet.transform.position;
			// The start velocity follows the crosshair's forward, while prediction used the scope
			// camera's forward.
			bullet.StartVel = m_pCrosshair.transform.forward * Bullet.BULLET_SPEED;
			bullet.StartTime =  TimeManager.Instance.MasterSource.TotalTime;
			bullet.PredictHitTime = futureTime;
			bullet.EnemyHeadShoot = enemyHeadShoot;

			if(bullet.IsHeadShot) {
				bullet.PredictHeadHit = predictHeadHit;
			}

			m_pPlayerCamera.SendMessage("OnShoot");

			gameManager.NotifyShoot(bullet);

			shootFrame = false;
		}
	}

	public void EnableScopeView()
	{
		// Exits early when no scope camera was found.
		if (m_pScopeCamera == null)
			return;

		m_pLens.SetActive(true);
		m_pScopeCamera.gameObject.SetActive(true);
		m_pScopeCamera.enabled = true;
		gameManager.gameHUD.ShowCrosshair();
	}

	public void DisableScopeView()
	{
		if (m_pScopeCamera == null)
			return;

		m_pLens.SetActive(false);
		m_pScopeCamera.gameObject.SetActive(false);
		m_pScopeCamera.enabled = false;
		gameManager.gameHUD.HideCrosshair();
	}

	void OnDisable()
	{
		// Before Start runs the camera is null, so the first OnEnable does nothing.
		if (m_pPlayerCamera != null)
		{
			m_pPlayerCamera.GetComponent<SmoothMouseLook>().enabled = false;
		}
	}

	void OnEnable()
	{
		if (m_pPlayerCamera != null)
		{
			m_pPlayerCamera.GetComponent<SmoothMouseLook>().enabled = true;
		}
	}

	void Update()
	{
		// A reload completes once ReloadTime plus the penalty has passed; for example, starting at
		// 10.0 with ReloadTime 2.5, it completes on the first Update after 12.5.
		if ((m_fReloadTimer > 0.0f) && 
		    ((TimeManager.Instance.MasterSource.TotalTime - m_fReloadTimer) > 
		 	(GameManager.CurrentWeapon.ReloadTime + m_fReloadPenalty)))
		{
			m_fReloadPenalty = 0.0f;
			m_fReloadTimer = -1.0f;

			if (gameManager.gameHUD != null)
			{
				gameManager.gameHUD.ReloadBullets();
			}
		}

		// R starts a reload only when none is running.
		if ((m_fReloadTimer < 0) && Input.GetKeyDown(KeyCode.R))
		{
			Reload(false);
		}
	}

	public void ReloadImmediately()
	{
		m_fReloadPenalty = 0.0f;
		m_fReloadTimer = -1.0f;

		if (gameManager.gameHUD != null)
		{
			gameManager.gameHUD.ReloadBullets();
			gameManager.gameHUD.ReloadText.gameObject.SetActive(false);
		}
	}

	public void Reload(bool forced)
	{
		// Unless forced, a reload only starts from the Aim camera state.
		if (m_pCameraController.State != (int)PlayerCameraController.States.Aim && !forced)
		{
			return;
		}

		if (Bullets < GameManager.CurrentWeapon.StatAmmo)
		{
			// Reload sound chosen by duration: 2 seconds or more uses "m4_reload".
			if (GameManager.CurrentWeapon.ReloadTime >= 2.0f)
			{
				GameAudioManager.Instance.PlaySound("m4_reload");
			}
			else
			{
				GameAudioManager.Instance.PlaySound("reload2");
			}

			GameManager.Instance.gameHUD.ReloadText.gameObject.SetActive(true);
			GameManager.Instance.gameHUD.ReloadKeyIcon.SetActive(false);
			gameManager.Localization.TranslateText(GameManager.Instance.gameHUD.ReloadText, "{reloading}");
			m_pCameraController.State = (int)PlayerCameraController.States.AimToReload;
		}
		else
		{
			m_pCameraController.State = (int)PlayerCameraController.States.Aim;
		}

		// Stamped in both branches, so even with a full magazine Update later calls ReloadBullets.
		m_fReloadTimer = TimeManager.Instance.MasterSource.TotalTime;
	}
}
