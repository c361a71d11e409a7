/*
 * Drives a gameplay camera rig through a state machine with idle, slideshow, bullet-follow, finish
 * and boss states. Awake caches the first child as the camera and its depth-of-field and Animation
 * components. Nothing updates until OnLevelStarted registers the states and enters VoidState,
 * which hides the camera. FollowBullet stores a bullet and switches to the follow state, which
 * orbits the camera beside it in slow motion, eases toward the hit target, then hands back through
 * the game manager. Slideshow and boss play stage-specific camera clips, and their exits reset the
 * camera's local pose.
 */
using UnityEngine;
using DALTETEC.Math;

public class GameCameraController : FiniteStateMachine
{
	private GameManager 			gameManager;
	private GameObject				mainCamera;
	private DepthOfField 			depthOfField;
	private DepthOfFieldController 	depthOfFieldController;
	private bool					initialized = false;
	/// <summary>
	/// Suffixes appended to the clip prefix, so the slideshow plays harbour_cameraShow1, 2, 3 and
	/// then wraps to 1.
	/// </summary>
	private int[]					slideShowCameraIdxs = { 1, 2, 3 };
	private Animation				camAnim;

	public static float				lastFollowBulletTime = 0f;

	public enum States {
		VoidState = -1,
		SlideShow,
		FollowBullet,
		FinishCam,
		Boss,
	}

	public enum InterpolationType {
		LINEAR = 0,
		EASYIN,
		EASYOUT,
		EASYINOUT
	}

	private void OnStart() 
	{
		// Void
		fsmObject.AddState((int)States.VoidState, 
			OnVoidEnter,
			OnVoidExec, 
			OnVoidExit
		);
		// SlideShow
		fsmObject.AddState((int)States.SlideShow, 
			SlideShowEnter,
			SlideShowExec, 
			SlideShowExit
		);
		// FollowBullet
		fsmObject.AddState((int)States.FollowBullet, 
			FollowBulletEnter,
			FollowBulletExec, 
			FollowBulletExit
		);
		// FinishCam
		fsmObject.AddState((int)States.FinishCam, 
			FinishCamEnter,
			FinishCamExec, 
			FinishCamExit
		);
		// Boss
		fsmObject.AddState((int)States.Boss, 
			OnBossEnter,
			OnBossExec, 
			OnBossExit
		);

		// States must be registered before this assignment so the void enter handler can hide the
		// camera; initialized is raised last so Update never ticks an empty machine.
		State = (int)States.VoidState;
		initialized = true;
	}

	private Vector3 				interpolateStartPos;
	private Quaternion 				interpolateStartRot;
	private float					interpolateStartTime;
	private float					interpolateTimeLenght;
	private InterpolationType		interpolationType;

	private void InterpolateState(float _timeLenght, InterpolationType _interpolationType)
	{
		// Snapshots the master clock and current pose; Update blends from this pose over
		// _timeLenght seconds of master time.
		interpolateStartTime = TimeManager.Instance.MasterSource.TotalTime;
		interpolateStartPos = transform.position;
		interpolateStartRot = transform.rotation;
		interpolateTimeLenght = _timeLenght;
		interpolationType = _interpolationType;
	}

	private void StopInterpolateState()
	{
		interpolateStartTime = -1.0f;
	}

	private void Awake()
	{
		initialized = false;
		// The rig expects the rendered camera as its first child; the camera moves below act on
		// that child, not on this transform.
		mainCamera = transform.GetChild(0).gameObject;
		depthOfField = mainCamera.GetComponent<DepthOfField>();
		depthOfFieldController = mainCamera.GetComponent<DepthOfFieldController>();
		camAnim = mainCamera.GetComponent<Animation>();
	}

	private void Update()
	{
		if(!initialized) {
			return;
		}

		fsmObject.Update();

		// A start time of zero or less means no blend is running. Each frame mixes the stored
		// start pose with the pose the frame already has, weighted by the eased fraction; for a 2
		// s length, 0.5 s in gives a raw fraction of 0.25. At fraction 1 the start pose no longer
		// contributes and the blend switches off.
		if(interpolateStartTime > 0.0f) {
			float delta = (TimeManager.Instance.MasterSource.TotalTime - interpolateStartTime) / interpolateTimeLenght;
			if(delta > 1.0f) {
				delta = 1.0f;
				interpolateStartTime = -1.0f;
			}

			if(interpolationType == InterpolationType.EASYIN) {
				delta = DALTETECEasing.EaseInCubic(delta, 0f, 1f, 1f);
			} else if(interpolationType == InterpolationType.EASYOUT) {
				delta = DALTETECEasing.EaseOutCubic(delta, 0f, 1f, 1f);
			} else if(interpolationType == InterpolationType.EASYINOUT) {
				delta = DALTETECEasing.EaseInOutCubic(delta, 0f, 1f, 1f);
			}

			transform.position = Vector3.Lerp(interpolateStartPos, transform.position, delta);
			transform.rotation = Quaternion.Lerp(interpolateStartRot, transform.rotation, delta);
		}
	}

	private Bullet 					bullet;
	private float					bulletAngle = 45;
	private float					bulletDinstance = 2;
	private bool					hitSomething;
	private bool					headShoot;
	private float					hitY;
	private float					hitTime;
	private Transform				hitTransform;
	private float					followStartTime;
	private float					predictHitTime;
	private Vector3					bulletDir;
	private Vector3					followEndPos;
	private RaycastHit				PredictHeadHit;

	private void FollowBulletEnter(FSMObject self, float time)
	{
		gameManager.gameHUD.HideCrosshair();
		GameAudioManager.Instance.PlaySound("headshot_effect");
		Debug.Log("Camera FollowBulletEnter");
		mainCamera.camera.fieldOfView = 55;
		bulletAngle = 45;
		bulletDinstance = 2;
		// A negative PredictHitTime counts as no prediction; the follow then assumes a hit 1.5 s
		// after entry, which sets the span cameraDistAlpha runs over.
		predictHitTime = bullet.PredictHitTime;
		if(predictHitTime < 0.0f) {
			predictHitTime = time + 1.5f;
		}
		hitTime = -1;
		followStartTime = time;
		mainCamera.SetActive(true);
		// Slow-motion length scales with the distance from the shot's start to the enemy's head:
		// 700 units gives 0.15 * 700 / 350 = 0.3, and 175 units gives 0.075.
		float rallentyTime = 0.15f;
		if(bullet.EnemyHeadShoot!= null) {
			float dist = (bullet.StartPos - bullet.EnemyHeadShoot.transform.position).magnitude;
			Debug.Log("************************** dist " + dist);
			rallentyTime = rallentyTime * dist/350f;
		}

		RallentyManager.Instance.StartRallenty(rallentyTime, 0.075f);
		depthOfField.enabled = true;
		depthOfField.focalPoint = bullet.transform;
		bulletDir = bullet.CurrentVel.normalized ;
		headShoot = bullet.EnemyHeadShoot != null;
		PredictHeadHit = bullet.PredictHeadHit;
		hitTime = bullet.PredictHitTime;
		hitSomething = false;
	}

	private void FollowBulletExec(FSMObject self, float time) 
	{
		// Ends the follow when the bullet object is gone with no hit recorded and no predicted
		// head shot, or 2.6 s after a positive hit time.
		if((bullet == null && !hitSomething && !headShoot) || (hitTime > 0 && time - hitTime > 2.6f)) {
			gameManager.OnFollowBulletEnd();
		} else {
			// Progress from entry to predicted hit, clamped to 1; the angle progresses 1.4 times
			// faster, reaching -90 degrees at about 71% while the distance keeps growing from 1
			// toward 4.
			float cameraDistAlpha = (time - followStartTime) / (predictHitTime - followStartTime);
			if (cameraDistAlpha > 1f) cameraDistAlpha = 1f;

			float cameraAngleAlpha = cameraDistAlpha * 1.4f;
			if (cameraAngleAlpha > 1f) cameraAngleAlpha = 1f;

			float dt = TimeManager.Instance.MasterSource.DeltaTime;

			bulletDinstance = Mathf.Lerp(1, 4, cameraDistAlpha);
			bulletAngle = Mathf.Lerp(45, -90, cameraAngleAlpha);
			// Crossing the flight direction with world up gives a horizontal sideways vector;
			// rotating it about up by the angle swings the camera from 45 degrees off that side
			// round toward the line of flight.
			Vector3 offSethPos = bulletDinstance * Vector3.Cross(bulletDir, Vector3.up);
			Quaternion rot = Quaternion.AngleAxis(bulletAngle, Vector3.up);
			offSethPos = rot * offSethPos;

			if(bullet != null && !bullet.hitSomething) {
				bulletDir = bullet.CurrentVel.normalized;
				Vector3 bulletPos = bullet.gameObject.transform.position;
				// For a predicted head shot, once the bullet is farther from its start than the
				// head hit point, the camera stays framed on that point.
				if(bullet.IsHeadShot && bullet.PredictHeadHit.collider.gameObject != null) {
					Vector3 distVect = bullet.PredictHeadHit.point - bullet.StartPos;
					if((bullet.gameObject.transform.position - bullet.StartPos).magnitude > distVect.magnitude) {
						bulletPos = bullet.PredictHeadHit.point;
					}
				}
				mainCamera.transform.position = bulletPos + offSethPos;
				mainCamera.transform.LookAt(bulletPos, Vector3.up);
				followEndPos = mainCamera.transform.position;
			} else {
				// Runs once, when the bullet hits or disappears: records the hit time, picks the
				// look target and settle point, and ends slow motion.
				if(!hitSomething) {
					hitSomething = true;
					depthOfField.enabled = false;

					if(bullet == null || bullet.EnemyHeadShoot != null) {
						hitTime = time;
						hitTransform = PredictHeadHit.collider.transform;
						// Settles 4 units back along the flight direction from the hit collider,
						// at the collider's height.
						followEndPos = hitTransform.position - bulletDir * 4;
						hitY = PredictHeadHit.collider.transform.position.y;
					} else {
						hitTime = time;
						hitTransform = bullet.firstHitGameObject.transform;
						hitY = mainCamera.transform.position.y;
					}
					RallentyManager.Instance.ResetRallenty();
				}

				// Exponential approach: each frame covers dt * 5 of the remaining distance, about
				// 8% per frame at 60 fps.
				mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, new Vector3(followEndPos.x, hitY + dt, followEndPos.z), dt * 5f);
				mainCamera.transform.LookAt(hitTransform.position, Vector3.up);
			}
		}
	}

	private void FollowBulletExit(FSMObject self, float time)
	{
		Debug.Log("Camera FollowBulletExit");
		depthOfField.enabled = false;
		ResetCam();
		RallentyManager.Instance.ResetRallenty();
		gameManager.gameHUD.ShowCrosshair();
		lastFollowBulletTime = time;
	}

	private int 					currentSlideShowId;
	private void SlideShowEnter(FSMObject self, float time)
	{
		Debug.Log("Camera SlideShowEnter");
		mainCamera.SetActive(true);
		mainCamera.camera.fieldOfView = 40;
		currentSlideShowId = 0;
		camAnimName = "harbour_cameraShow";
		// Stage index picks the clip prefix; any other index keeps the harbour default set just
		// above.
		switch (GameManager.CurrentStage.StageIndex)
		{
		case 0:
			camAnimName = "harbour_cameraShow";
			break;
		case 1:
			camAnimName = "villa_cameraShow";
			break;
		case 2:
			camAnimName = "japan_cameraShow";
			break;
		case 3:
			camAnimName = "skyscr_cameraShow";
			break;
		}
		if(camAnim != null) {
			camAnim.Play(camAnimName + slideShowCameraIdxs[currentSlideShowId]);
		}
	}
	
	private void SlideShowExec(FSMObject self, float time) {
		if(camAnim == null) {
			return;
		}

		// Advances when the current clip's normalized time reaches 1, wrapping after the last
		// suffix so the slideshow loops.
		if(camAnim[camAnimName + slideShowCameraIdxs[currentSlideShowId]].normalizedTime >= 1.0f) {
			currentSlideShowId++;
			if(currentSlideShowId >= slideShowCameraIdxs.Length) {
				currentSlideShowId = 0;
			}
			camAnim.Play(camAnimName + slideShowCameraIdxs[currentSlideShowId]);
		}
	}

	private void SlideShowExit(FSMObject self, float time)
	{
		Debug.Log("Camera SlideShowExit");
		if(camAnim != null) {
			camAnim.Stop();
		}
		ResetCam();
	}

	private void FinishCamEnter(FSMObject self, float time)
	{
		Debug.Log("Camera FinishCamEnter");
	}
	
	private void FinishCamExec(FSMObject self, float time)
	{

	}
	private void FinishCamExit(FSMObject self, float time)
	{
		Debug.Log("Camera FinishCamExit");
	}

	private Enemy					m_pBoss;
	private string					camAnimName;

	/// <summary>
	/// Picks the boss clip by loaded scene name, defaulting to harbour, and plays it at once
	/// without changing state; OnBossExec later reads camAnimName to know which clip to wait for.
	/// </summary>
	public void StartBossScene( Enemy pBoss )
	{	
		m_pBoss = pBoss;
		camAnimName = "camera_boss_harbour1";
		switch (Application.loadedLevelName)
		{
		case "russian_harbour":
			camAnimName = "camera_boss_harbour1";
			break;
		case "skyscraper_level":
			camAnimName = "camera_boss_skyscraper1";
			break;
		case "japan_level":
			camAnimName = "camera_boss_japan1";
			break;
		case "villa_level":
			camAnimName = "camera_boss_villa1";
			break;
		}
		if(camAnim != null) {
			camAnim.Play(camAnimName);
		}
	}

	private void OnBossEnter( FSMObject pSelf, float fTime )
	{
		Debug.Log("GameCameraController::OnBossEnter");
		ResetCam();
		mainCamera.SetActive(true);
		mainCamera.camera.fieldOfView = 40;
		gameManager.gameHUD.HideCrosshair();
	}

	private void OnBossExec( FSMObject pSelf, float fTime )
	{
		// Hands back to the game manager once the boss clip finishes, or immediately when there is
		// no Animation component.
		if(camAnim == null || camAnim[camAnimName].normalizedTime >= 1.0f) {
			gameManager.ExitBossScene();
		}
	}

	private void OnBossExit( FSMObject pSelf, float fTime )
	{
		Debug.Log("GameCameraController::OnBossExit");
		if(camAnim != null) {
			camAnim.Stop();
		}
		ResetCam();
	}

	private void OnVoidEnter(FSMObject self, float time)
	{
		Debug.Log("Camera OnVoidEnter");
		mainCamera.SetActive(false);
	}
	private void OnVoidExec(FSMObject self, float time)
	{

	}
	private void OnVoidExit(FSMObject self, float time)
	{
		Debug.Log("Camera OnVoidExit");
	}

	private void OnLevelEnd()
	{
		State = (int)States.FinishCam;
	}

	#region EVENTS

	private void OnLevelStarted() 
	{
		Debug.Log("GameCamera OnLevelStarted");
		gameManager = GameManager.Instance;
		OnStart();
	}
			
	public void FollowBullet(Bullet _bullet)
	{
		bullet = _bullet;
		fsmObject.State = (int)States.FollowBullet;
	}

	#endregion EVENTS

	private void ResetCam()
	{	
		mainCamera.transform.localPosition = Vector3.zero;
		mainCamera.transform.localRotation = Quaternion.identity;
	}
}
