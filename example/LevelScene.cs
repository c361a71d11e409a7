using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one small level the four stage names load: what the level's scene file holds in the editor.
/// The player stands on a roof at the origin and looks down +Z over a yard 20-60 m away; guards walk
/// on y = 0, the water lies below the yard's far edge.
/// </summary>
public static class LevelScene
{
	static readonly Vector3 PLAYER_POS = new Vector3(0.0f, 12.0f, 0.0f);
	static readonly Vector3 FRONT_GUARD_HEAD = new Vector3(0.0f, 1.7f, 20.0f);
	const float WATER_TOP = -0.3f;

	public static void Build()
	{
		GameObject pLevel = new GameObject("Level");
		pLevel.AddComponent<LevelRoot>();
		new GameObject("WaypointsManager").AddComponent<WaypointsManager>();
		new GameObject("AlertManager").AddComponent<AlertManager>();

		LevelAssets pAssets = new GameObject("LevelAssets").AddComponent<LevelAssets>();
		GameObject pRadarPrefab = BuildRadarPrefab();
		RuntimeAnimatorController pAnimator = EnemyAnimatorData.Create();
		pAssets.SimpleEnemyPrefab = BuildGuardPrefab("SimpleEnemy", Enemy.EnemyClass.SIMPLE, pRadarPrefab, pAnimator);
		pAssets.SoldierEnemyPrefab = BuildGuardPrefab("SoldierEnemy", Enemy.EnemyClass.SOLDIER, pRadarPrefab, pAnimator);
		pAssets.WaterSplashPrefab = EngineHost.Prefab("WaterSplash");

		BuildPlayer();
		BuildGameCamera();
		BuildYard(pLevel.transform);
		BuildWaypoints();
		BuildStaticGuards(pLevel.transform, pAssets);
		if (Application.loadedLevelName == "russian_harbour")
			BuildHarbourWeather(pLevel.transform);
	}

	#region Player and cameras

	static void BuildPlayer()
	{
		GameObject pPlayerGo = Obj("Player", null, PLAYER_POS);
		pPlayerGo.tag = ProjectSettings.TAG_PLAYER;
		// The body the guards' sight rays end in; it lies below the camera so no shot line crosses it.
		pPlayerGo.AddComponent<SphereCollider>().radius = 0.5f;
		Player pPlayer = pPlayerGo.AddComponent<Player>();

		GameObject pCameraGo = Obj("PlayerCamera", pPlayerGo.transform, new Vector3(0.0f, 0.8f, 0.0f));
		pCameraGo.tag = ProjectSettings.TAG_PLAYER_CAMERA;
		pCameraGo.transform.LookAt(FRONT_GUARD_HEAD);
		pCameraGo.AddComponent<Camera>().fieldOfView = 60.0f;
		PlayerCameraController pController = pCameraGo.AddComponent<PlayerCameraController>();
		pController.normalWeaponPos = new Vector3(0.2f, -0.25f, 0.5f);
		pController.normalWeaponRot = new Vector3(0.0f, -5.0f, 0.0f);
		pController.aimWeaponPos = new Vector3(0.0f, -0.1f, 0.3f);
		pCameraGo.AddComponent<SmoothMouseLook>();
		pCameraGo.AddComponent<DepthOfField>();
		pCameraGo.AddComponent<DepthOfFieldController>();

		Transform pWeapon = Obj("Weapon", pCameraGo.transform, pController.normalWeaponPos).transform;
		pPlayer.Weapons = new GameObject[4];
		pPlayer.BulletPrefab = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			pPlayer.Weapons[i] = Obj("Weapon" + (i + 1), pWeapon, Vector3.zero);
			pPlayer.Weapons[i].AddComponent<MeshRenderer>();
			Obj("Scope", pPlayer.Weapons[i].transform, new Vector3(0.0f, 0.08f, 0.0f)).AddComponent<MeshRenderer>();
			pPlayer.BulletPrefab[i] = BuildBulletPrefab("Bullet" + (i + 1));
		}

		GameObject pScopeGo = Obj("ScopeCamera", pCameraGo.transform, Vector3.zero);
		pScopeGo.AddComponent<Camera>().fieldOfView = 20.0f;
		FOVControl pFov = pScopeGo.AddComponent<FOVControl>();
		pFov.ZoomFOVLevels = new float[] { 20.0f, 12.0f, 7.0f, 4.0f, 2.0f };
		pFov.ZoomAmount = 1.0f;
		Obj("Lens", pCameraGo.transform, new Vector3(0.0f, 0.0f, 0.3f));
		Obj("Crosshair", pCameraGo.transform, new Vector3(0.0f, 0.0f, 1.0f));
		Obj("BulletSpawnPoint", pCameraGo.transform, new Vector3(0.0f, 0.0f, 0.5f));

		GameObject pRadarCamGo = Obj("RadarCamera", null, Vector3.zero);
		pRadarCamGo.AddComponent<Camera>().cullingMask = 1 << ProjectSettings.LAYER_RADAR;
		pRadarCamGo.AddComponent<RadarCam>();
	}

	static GameObject BuildBulletPrefab(string strName)
	{
		GameObject pBullet = EngineHost.Prefab(strName);
		pBullet.tag = ProjectSettings.TAG_BULLET;
		pBullet.layer = ProjectSettings.LAYER_IGNORE_RAYCAST;
		SphereCollider pCollider = pBullet.AddComponent<SphereCollider>();
		pCollider.radius = 0.05f;
		pCollider.isTrigger = true;
		pBullet.AddComponent<Bullet>();
		return pBullet;
	}

	/// <summary>
	/// The flyover and boss-intro camera: the controller on the root, the rendering camera its first child.
	/// </summary>
	static void BuildGameCamera()
	{
		GameObject pRoot = Obj("GameCamera", null, new Vector3(0.0f, 15.0f, -8.0f));
		pRoot.tag = ProjectSettings.TAG_MAIN_CAMERA;
		pRoot.transform.LookAt(new Vector3(0.0f, 0.0f, 40.0f));
		pRoot.AddComponent<GameCameraController>();

		GameObject pView = Obj("GameCameraView", pRoot.transform, Vector3.zero);
		pView.AddComponent<Camera>().fieldOfView = 40.0f;
		pView.AddComponent<DepthOfField>();
		pView.AddComponent<DepthOfFieldController>();
		Animation pAnim = pView.AddComponent<Animation>();
		foreach (string strStage in new string[] { "harbour", "villa", "japan", "skyscr" })
		{
			for (int i = 1; i <= 3; i++)
				AddClip(pAnim, strStage + "_cameraShow" + i, 3.0f);
		}
		foreach (string strStage in new string[] { "harbour", "villa", "japan", "skyscraper" })
			AddClip(pAnim, "camera_boss_" + strStage + "1", 3.0f);
	}

	#endregion

	#region Guards

	/// <summary>
	/// A guard facing +Z: Enemy and its animation on the root, the body parts as direct children.
	/// </summary>
	static GameObject BuildGuardPrefab(string strName, Enemy.EnemyClass eClass, GameObject pRadarPrefab, RuntimeAnimatorController pAnimator)
	{
		GameObject pRoot = EngineHost.Prefab(strName);
		Enemy pEnemy = pRoot.AddComponent<Enemy>();
		pEnemy.enemyClass = eClass;
		pEnemy.NORMAL_MOVEMENT_SPEED = 1.5f;
		pEnemy.ALERT_MOVEMENT_SPEED = 3.0f;
		pEnemy.enemyRadarPrefab = pRadarPrefab;
		EnemyAnimatorController pAnimController = pRoot.AddComponent<EnemyAnimatorController>();
		pRoot.AddComponent<Animator>().runtimeAnimatorController = pAnimator;
		EnemyGfxConfiguration pGfx = pRoot.AddComponent<EnemyGfxConfiguration>();
		pGfx.textureList = new List<Texture> { new Texture2D(64, 64), new Texture2D(64, 64) };
		Obj("skin", pRoot.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material("guard_skin");

		BodyPart(pRoot, "hips", new Vector3(0.0f, 1.0f, 0.0f)).AddComponent<BoxCollider>().size = new Vector3(0.36f, 0.24f, 0.22f);
		Capsule(BodyPart(pRoot, "spine", new Vector3(0.0f, 1.32f, 0.0f)), 0.18f, 0.46f);
		GameObject pHead = BodyPart(pRoot, "head", new Vector3(0.0f, 1.7f, 0.0f));
		pHead.AddComponent<SphereCollider>().radius = 0.15f;
		pAnimController.HeadRigidBody = pHead.GetComponent<Rigidbody>();
		Capsule(BodyPart(pRoot, "arm_L", new Vector3(-0.27f, 1.3f, 0.0f)), 0.06f, 0.6f);
		Capsule(BodyPart(pRoot, "arm_R", new Vector3(0.27f, 1.3f, 0.0f)), 0.06f, 0.6f);
		Leg(pRoot, "leg_L", -0.11f, "left");
		Leg(pRoot, "leg_R", 0.11f, "right");

		// The near-miss volume; Enemy.Spawn resizes its radius by difficulty.
		GameObject pNearMiss = Obj("NearMiss", pRoot.transform, new Vector3(0.0f, 1.0f, 0.0f));
		pNearMiss.layer = ProjectSettings.LAYER_BULLET_MISS;
		pEnemy.NearMissCollider = Capsule(pNearMiss, 1.0f, 2.6f);
		pEnemy.NearMissCollider.isTrigger = true;
		pNearMiss.AddComponent<EnemyBulletNearMissTrigger>().enemy = pEnemy;

		GameObject pLight = Obj("Light", pRoot.transform, new Vector3(0.0f, 1.5f, 0.3f));
		pLight.AddComponent<Light>();
		pLight.AddComponent<MeshRenderer>();
		pLight.AddComponent<EnemyLightController>().enemy = pEnemy;
		return pRoot;
	}

	static GameObject BodyPart(GameObject pEnemyGo, string strName, Vector3 vPos)
	{
		GameObject pPart = Obj(strName, pEnemyGo.transform, vPos);
		pPart.tag = ProjectSettings.TAG_HUMAN;
		pPart.AddComponent<Rigidbody>().isKinematic = true;
		pPart.AddComponent<BodyPartData>().EnemyGo = pEnemyGo;
		return pPart;
	}

	/// <summary>
	/// A leg with its foot and toes bones (Animator.GetBoneTransform finds them by name).
	/// </summary>
	static void Leg(GameObject pEnemyGo, string strName, float fX, string strSide)
	{
		GameObject pLeg = BodyPart(pEnemyGo, strName, new Vector3(fX, 0.45f, 0.0f));
		Capsule(pLeg, 0.08f, 0.9f);
		Obj(strSide + "Foot", pLeg.transform, new Vector3(0.0f, -0.38f, 0.0f));
		Obj(strSide + "Toes", pLeg.transform, new Vector3(0.0f, -0.43f, 0.15f));
	}

	static GameObject BuildRadarPrefab()
	{
		GameObject pRadar = EngineHost.Prefab("EnemyRadar");
		pRadar.layer = ProjectSettings.LAYER_RADAR;
		pRadar.AddComponent<SpriteRenderer>();
		EnemyRadar pEnemyRadar = pRadar.AddComponent<EnemyRadar>();
		pEnemyRadar.arrowIcon = BlankSprite("radar_arrow");
		pEnemyRadar.suspiciousIcon = BlankSprite("radar_suspicious");
		pEnemyRadar.alertIcon = BlankSprite("radar_alert");
		return pRadar;
	}

	/// <summary>
	/// Guards placed by hand, not spawned on waypoints: A faces the player, B stands in the open and C
	/// behind the wall, both facing A (a visual alert reaches a guard only from in front of it).
	/// </summary>
	static void BuildStaticGuards(Transform pLevel, LevelAssets pAssets)
	{
		PlaceGuard(pAssets.SimpleEnemyPrefab, "Guard_Front", pLevel, new Vector3(0.0f, 0.0f, 20.0f), 180.0f);
		PlaceGuard(pAssets.SimpleEnemyPrefab, "Guard_Open", pLevel, new Vector3(6.0f, 0.0f, 20.0f), -90.0f);
		PlaceGuard(pAssets.SimpleEnemyPrefab, "Guard_Walled", pLevel, new Vector3(-6.0f, 0.0f, 20.0f), 90.0f);

		GameObject pVehicle = Obj("BossVehicle", pLevel, new Vector3(0.0f, 0.0f, 44.0f));
		pVehicle.tag = ProjectSettings.TAG_BOSS_VEHICLE;
		AddClip(pVehicle.AddComponent<Animation>(), "boss_vehicle", 40.0f);
		Enemy pBoss = PlaceGuard(pAssets.SoldierEnemyPrefab, "Boss", pVehicle.transform, Vector3.zero, 180.0f);
		pBoss.transform.localPosition = Vector3.zero;
		pBoss.IsBoss = true;
		pBoss.enemyClass = Enemy.EnemyClass.BOSS_HARBOUR;
	}

	static Enemy PlaceGuard(GameObject pPrefab, string strName, Transform pParent, Vector3 vPos, float fYaw)
	{
		GameObject pGuard = Object.Instantiate(pPrefab, vPos, Quaternion.Euler(0.0f, fYaw, 0.0f)) as GameObject;
		pGuard.name = strName;
		pGuard.transform.parent = pParent;
		return pGuard.GetComponent<Enemy>();
	}

	#endregion

	#region Yard

	static void BuildYard(Transform pLevel)
	{
		// The yard's ground ends at z = 51, where the water begins.
		Block("Ground", pLevel, "Untagged", new Vector3(0.0f, -0.5f, 30.5f), new Vector3(60.0f, 1.0f, 41.0f));
		// Between Guard_Front and Guard_Walled: it stops alerts spreading from one to the other.
		Block("Wall", pLevel, ProjectSettings.TAG_WALL, new Vector3(-3.0f, 1.5f, 20.0f), new Vector3(0.4f, 3.0f, 6.0f));
		Block("Crate_0", pLevel, ProjectSettings.TAG_WALL, new Vector3(-20.0f, 1.5f, 49.0f), new Vector3(3.0f, 3.0f, 0.6f));
		Block("Crate_1", pLevel, ProjectSettings.TAG_WALL, new Vector3(20.0f, 1.5f, 49.0f), new Vector3(3.0f, 3.0f, 0.6f));

		GameObject pBarrel = Obj("Barrel", pLevel, new Vector3(-14.0f, 0.6f, 43.0f));
		pBarrel.tag = ProjectSettings.TAG_BARREL;
		Capsule(pBarrel, 0.4f, 1.2f);

		// The water lies under the yard's far edge (z > 51), so bodies falling there land in it.
		GameObject pWater = Block("Water", pLevel, "Untagged", new Vector3(0.0f, WATER_TOP - 2.0f, 63.0f), new Vector3(50.0f, 4.0f, 24.0f));
		pWater.GetComponent<BoxCollider>().isTrigger = true;
		pWater.AddComponent<WaterSplashTrigger>().waterY = WATER_TOP;
		GameObject pUnspawn = Block("UnspawnVolume", pLevel, "Untagged", new Vector3(0.0f, -9.0f, 63.0f), new Vector3(50.0f, 4.0f, 24.0f));
		pUnspawn.GetComponent<BoxCollider>().isTrigger = true;
		pUnspawn.AddComponent<UnspawnTrigger>();

		Vector3[] aWaypoints = { new Vector3(-12, 0, 36), new Vector3(0, 0, 37), new Vector3(12, 0, 36), new Vector3(-10, 0, 46), new Vector3(10, 0, 46), new Vector3(0, 0, 50) };
		for (int i = 0; i < aWaypoints.Length; i++)
			Obj("Waypoint_" + i, pLevel, aWaypoints[i]).tag = ProjectSettings.TAG_WAYPOINT;
		Obj("Alarm_0", pLevel, new Vector3(-14.0f, 0.0f, 34.0f)).tag = ProjectSettings.TAG_ALARM;
		Obj("Alarm_1", pLevel, new Vector3(14.0f, 0.0f, 34.0f)).tag = ProjectSettings.TAG_ALARM;
	}

	/// <summary>
	/// The harbour's water surface and its light, and the rain, which falls on the harbour only.
	/// WaterTile looks up PlanarReflection and WaterBase on its parent, SpecularLighting WaterBase on
	/// its own object, so both hold one sharing the material.
	/// </summary>
	static void BuildHarbourWeather(Transform pLevel)
	{
		GameObject pLight = Obj("DirectionalLight", pLevel, new Vector3(0.0f, 30.0f, 0.0f));
		pLight.transform.rotation = Quaternion.Euler(50.0f, -30.0f, 0.0f);
		pLight.AddComponent<Light>();

		Material pWaterMaterial = new Material("water");
		GameObject pSurface = Obj("WaterSurface", pLevel, new Vector3(0.0f, WATER_TOP, 63.0f));
		pSurface.AddComponent<PlanarReflection>();
		pSurface.AddComponent<WaterBase>().sharedMaterial = pWaterMaterial;
		GameObject pTile = Obj("WaterTile", pSurface.transform, Vector3.zero);
		pTile.AddComponent<WaterBase>().sharedMaterial = pWaterMaterial;
		pTile.AddComponent<SpecularLighting>().specularLight = pLight.transform;
		pTile.AddComponent<WaterTile>();

		Obj("Rain", pLevel, Vector3.zero).AddComponent<RainController>();
	}

	/// <summary>
	/// Three patrol loops: left and right of the yard (each with a hiding node behind a crate) and
	/// along the far edge above the water (each node leading a dead body to the falling node).
	/// </summary>
	static void BuildWaypoints()
	{
		WaypointNode[] aLeft = Loop(Root("Root_0", new Vector3(-20.0f, 0.0f, 43.0f)), -24.0f, -16.0f, 38.0f, 48.0f);
		Hide(aLeft, new Vector3(-20.0f, 0.0f, 50.0f));
		WaypointNode[] aRight = Loop(Root("Root_1", new Vector3(20.0f, 0.0f, 43.0f)), 16.0f, 24.0f, 38.0f, 48.0f);
		Hide(aRight, new Vector3(20.0f, 0.0f, 50.0f));
		WaypointRoot pEdge = Root("Root_2", new Vector3(0.0f, 0.0f, 53.5f));
		WaypointNode[] aEdge = Loop(pEdge, -10.0f, 10.0f, 52.0f, 55.0f);
		WaypointNode pFalling = Node(pEdge.transform, "Falling", new Vector3(0.0f, 0.0f, 57.0f));
		pFalling.IsFallingNode = true;
		foreach (WaypointNode pNode in aEdge)
			pNode.FallingNode = pFalling;
	}

	static WaypointRoot Root(string strName, Vector3 vPos)
	{
		GameObject pRoot = Obj(strName, null, vPos);
		pRoot.tag = ProjectSettings.TAG_WAYPOINT_ROOT;
		pRoot.AddComponent<MeshRenderer>();
		return pRoot.AddComponent<WaypointRoot>();
	}

	/// <summary>
	/// Four nodes round a rectangle, linked both ways; the far corners stop now and then.
	/// </summary>
	static WaypointNode[] Loop(WaypointRoot pRoot, float fMinX, float fMaxX, float fMinZ, float fMaxZ)
	{
		Vector3[] aCorners = { new Vector3(fMinX, 0, fMinZ), new Vector3(fMaxX, 0, fMinZ), new Vector3(fMaxX, 0, fMaxZ), new Vector3(fMinX, 0, fMaxZ) };
		WaypointNode[] aNodes = new WaypointNode[aCorners.Length];
		for (int i = 0; i < aNodes.Length; i++)
			aNodes[i] = Node(pRoot.transform, "Node_" + i, aCorners[i]);
		for (int i = 0; i < aNodes.Length; i++)
		{
			aNodes[i].NextNode = aNodes[(i + 1) % aNodes.Length];
			aNodes[i].PrevNode = aNodes[(i + aNodes.Length - 1) % aNodes.Length];
		}
		aNodes[2].StopChance = aNodes[3].StopChance = 50.0f;
		aNodes[2].StopAverageTime = aNodes[3].StopAverageTime = 2.0f;
		return aNodes;
	}

	static void Hide(WaypointNode[] aNodes, Vector3 vPos)
	{
		WaypointNode pHiding = Node(aNodes[0].transform.parent, "Hiding", vPos);
		pHiding.IsHidingNode = true;
		// Crouched behind the crate, facing the player.
		pHiding.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		foreach (WaypointNode pNode in aNodes)
			pNode.HidingNode = pHiding;
	}

	static WaypointNode Node(Transform pRoot, string strName, Vector3 vPos)
	{
		GameObject pNode = Obj(strName, pRoot, Vector3.zero);
		pNode.transform.position = vPos;
		pNode.AddComponent<MeshRenderer>();
		return pNode.AddComponent<WaypointNode>();
	}

	#endregion

	#region Helpers

	/// <summary>
	/// A new object under pParent (or a scene root) at local position vPos with no local rotation.
	/// </summary>
	static GameObject Obj(string strName, Transform pParent, Vector3 vPos)
	{
		GameObject pGo = new GameObject(strName);
		pGo.transform.parent = pParent;
		pGo.transform.localPosition = vPos;
		pGo.transform.localRotation = Quaternion.identity;
		return pGo;
	}

	static GameObject Block(string strName, Transform pParent, string strTag, Vector3 vPos, Vector3 vSize)
	{
		GameObject pBlock = Obj(strName, pParent, vPos);
		pBlock.tag = strTag;
		pBlock.AddComponent<BoxCollider>().size = vSize;
		return pBlock;
	}

	static CapsuleCollider Capsule(GameObject pGo, float fRadius, float fHeight)
	{
		CapsuleCollider pCapsule = pGo.AddComponent<CapsuleCollider>();
		pCapsule.radius = fRadius;
		pCapsule.height = fHeight;
		return pCapsule;
	}

	static void AddClip(Animation pAnim, string strName, float fLength)
	{
		pAnim.AddClip(new AnimationClip(strName, fLength), strName);
	}

	static Sprite BlankSprite(string strName)
	{
		Sprite pSprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
		pSprite.name = strName;
		return pSprite;
	}

	#endregion
}
