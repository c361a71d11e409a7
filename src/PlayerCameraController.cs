/*
 * Moves the weapon model and player camera field of view between a hip pose and an aimed pose
 * through a state machine. OnLevelStarted builds the states, caches the Weapon child, the
 * Player-tagged object and this Camera, and keeps the starting field of view as the normal one,
 * with 20 for aiming. Normal waits for a left click and passes through NormalToAim to Aim; each
 * transition state eases the weapon's local pose between stored endpoints over a fixed time and
 * toggles scope view and depth of field. AimToReload lowers the weapon until the current weapon's
 * reload time has passed, then ReloadToAim brings it back to the normal pose.
 */
using UnityEngine;
using DALTETEC.Math;


public class PlayerCameraController : FiniteStateMachine
{

	/// <summary>
	/// Local pose of the Weapon child when not aiming; the rotation is given as Euler degrees.
	/// </summary>
	public Vector3 normalWeaponPos;
	public Vector3 normalWeaponRot;

	public Vector3 aimWeaponPos;
	public Vector3 aimWeaponRot;

	private GameManager gameManager;
	private DepthOfField depthOfField;
	private DepthOfFieldController depthOfFieldController;
	private bool initialized = false;

	public enum States {
		VoidState = -1,
		Aim,
		Normal,
		AimToNormal,
		NormalToAim,
		AimToReload,
		ReloadToAim
	}

	private void OnStart() {
		fsmObject.AddState((int)States.VoidState, 
			OnVoidEnter,
			OnVoidExec, 
			OnVoidExit
			);
		fsmObject.AddState((int)States.Aim, 
			AimEnter,
			AimExec, 
			AimExit
			);
		fsmObject.AddState((int)States.Normal, 
			NormalEnter,
			NormalExec, 
			NormalExit
			);
		fsmObject.AddState((int)States.AimToNormal, 
			AimToNormalEnter,
			AimToNormalExec, 
			AimToNormalExit
			);
		fsmObject.AddState((int)States.NormalToAim, 
			NormalToAimEnter,
			NormalToAimExec, 
			NormalToAimExit
			);
		fsmObject.AddState((int)States.AimToReload, 
			AimToReloadEnter,
			AimToReloadExec, 
			AimToReloadExit
			);
		fsmObject.AddState((int)States.ReloadToAim, 
			ReloadToAimEnter,
			ReloadToAimExec, 
			ReloadToAimExit
			);

		State = (int)States.VoidState;

		// Looks up a direct child named Weapon; every state in this class moves that object's
		// local pose.
		weaponGo = transform.FindChild("Weapon").gameObject;

		playerManager = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		playerCamera = GetComponent<Camera>();
		normalFieldOfView = playerCamera.fieldOfView;
		aimFieldOfView = 20;
		initialized = true;
	}

	void Awake()
	{
		initialized = false;
		depthOfField = transform.gameObject.GetComponent<DepthOfField>();
		depthOfFieldController = transform.gameObject.GetComponent<DepthOfFieldController>();
	}

	void Update()
	{
		// Nothing runs until OnLevelStarted has registered the states.
		if(!initialized) {
			return;
		}
			
		fsmObject.Update();
	}

	private GameObject 			weaponGo;
	private Player 				playerManager;
	private Camera 				playerCamera;

	private void AimEnter(FSMObject self, float time)
	{
		stateEnterTime = time;
		weaponGo.transform.localPosition = aimWeaponPos;
		weaponGo.transform.localRotation = Quaternion.Euler(aimWeaponRot.x, aimWeaponRot.y, aimWeaponRot.z);
		playerCamera.fieldOfView = aimFieldOfView;
		shootAddiviteFieldOfView = 0;
		shootAddiviteFieldOfViewTo = 0;
		playerManager.EnableScopeView();
		// Hides the RADAR layer while scoped; masking the layer index with 31 keeps the shift
		// inside the 32-bit mask, and AimExit adds the layer back.
		playerCamera.cullingMask &= ~(1 << (LayerMask.NameToLayer("RADAR") &31));
	}

	private void AimExec(FSMObject self, float time)
	{
		// Shot kick: OnShoot sets the target to -1, the offset chases it at 50 degrees per second
		// and the target climbs back to 0 at 10 per second, so each shot narrows the view by up to
		// 1 degree and recovers in about 0.1 s.
		playerCamera.fieldOfView = aimFieldOfView + shootAddiviteFieldOfView;
		shootAddiviteFieldOfView = Mathf.MoveTowards(shootAddiviteFieldOfView, shootAddiviteFieldOfViewTo, TimeManager.Instance.MasterSource.DeltaTime * 50.0f);
		shootAddiviteFieldOfViewTo = Mathf.MoveTowards(shootAddiviteFieldOfViewTo, 0, TimeManager.Instance.MasterSource.DeltaTime * 10.0f);
	}

	private void AimExit(FSMObject self, float time)
	{
		playerCamera.cullingMask |= 1 << (LayerMask.NameToLayer("RADAR") &31);
	}

	private void NormalEnter(FSMObject self, float time)
	{
		depthOfField.enabled = false;
		playerCamera.fieldOfView = normalFieldOfView;
		playerManager.DisableScopeView();
		stateEnterTime = time;
		weaponGo.transform.localPosition = normalWeaponPos;
		weaponGo.transform.localRotation = Quaternion.Euler(normalWeaponRot.x, normalWeaponRot.y, normalWeaponRot.z);

		// Restores hip-fire look sensitivity and sway noise on each return to Normal.
		SmoothMouseLook.AdjustSentivity(1.5f);
		SmoothMouseLook.SetNoiseIntensity(0.0025f);
	}

	private void NormalExec(FSMObject self, float time)
	{
		// Only a fresh left-button press starts aiming; it is the only exit from Normal made in
		// this class.
		if(Input.GetMouseButtonDown(0)) {
			State = (int)States.NormalToAim;
		}
	}

	private void NormalExit(FSMObject self, float time)
	{
		depthOfField.enabled = true;
	}

	private Vector3 				weaponPos;
	private Quaternion 				weaponRot;

	private Vector3 				weaponPosTo;
	private Quaternion 				weaponRotTo;

	/// <summary>
	/// Entry time in master time, shared by every transition state to measure its progress.
	/// </summary>
	private float					stateEnterTime = 0;

	private float					normalFieldOfView;
	private float					aimFieldOfView;
	private float					shootAddiviteFieldOfView;
	private float					shootAddiviteFieldOfViewTo;

	private void AimToNormalEnter(FSMObject self, float time)
	{
		stateEnterTime = time;
		playerManager.DisableScopeView();
		weaponPos = weaponGo.transform.localPosition;
		weaponRot = weaponGo.transform.localRotation;
		weaponPosTo = normalWeaponPos;
		weaponRotTo = Quaternion.Euler(normalWeaponRot.x, normalWeaponRot.y, normalWeaponRot.z);

		depthOfFieldController.StartEffect(0.5f, 0.0f, depthOfFieldController.EffectValue);
	}

	private void AimToNormalExec(FSMObject self, float time)
	{
		// Multiplying elapsed time by 2 makes the transition last 0.5 s; easing out puts most of
		// the motion at the start.
		float delta = (time - stateEnterTime) * 2f;
		bool finished = false;
		if(delta >= 1.0f) {
			delta = 1.0f;
			finished = true;
		}

		delta = DALTETECEasing.EaseOutCubic(delta, 0f, 1f, 1f);

		weaponGo.transform.localPosition = Vector3.Lerp(weaponPos, weaponPosTo, delta);
		weaponGo.transform.localRotation = Quaternion.Slerp(weaponRot, weaponRotTo, delta);
		playerCamera.fieldOfView = Mathf.Lerp(aimFieldOfView, normalFieldOfView, delta);
		if(finished) {
			State = (int)States.Normal;
		}
	}

	private void AimToNormalExit(FSMObject self, float time)
	{

	}

	private void AimToReloadEnter(FSMObject self, float time)
	{
		stateEnterTime = time;
		playerManager.DisableScopeView();
		weaponPos = weaponGo.transform.localPosition;
		weaponRot = weaponGo.transform.localRotation;
		// The target sits 2 local units below the normal weapon position, lowering the weapon for
		// the reload.
		weaponPosTo = new Vector3(normalWeaponPos.x, normalWeaponPos.y - 2, normalWeaponPos.z);
		weaponRotTo = Quaternion.Euler(normalWeaponRot.x, normalWeaponRot.y, normalWeaponRot.z);

		depthOfFieldController.StartEffect(0.5f, 0, depthOfFieldController.EffectValue);
	}

	private void AimToReloadExec(FSMObject self, float time)
	{
		float delta = (time - stateEnterTime) * 2f;
		bool finished = false;
		if(delta >= 1.0f) {
			delta = 1.0f;
			finished = true;
		}

		delta = DALTETECEasing.EaseOutCubic(delta, 0f, 1f, 1f);

		weaponGo.transform.localPosition = Vector3.Lerp(weaponPos, weaponPosTo, delta);
		weaponGo.transform.localRotation = Quaternion.Slerp(weaponRot, weaponRotTo, delta);
		// Once the field of view equals the normal value, the lerp is no longer applied.
		if(playerCamera.fieldOfView != normalFieldOfView) {
			playerCamera.fieldOfView = Mathf.Lerp(aimFieldOfView, normalFieldOfView, delta);
		}

		if(finished) {
			// Leaves only after both the 0.5 s lowering and the current weapon's ReloadTime have
			// passed since entry, so a 2 s reload keeps the weapon down for 2 s.
			if(time - stateEnterTime > GameManager.CurrentWeapon.ReloadTime) {
				State = (int)States.ReloadToAim;
			}
		}
	}

	private void AimToReloadExit(FSMObject self, float time)
	{

	}

	private void ReloadToAimEnter(FSMObject self, float time)
	{
		stateEnterTime = time;
		playerManager.DisableScopeView();
		weaponPos = weaponGo.transform.localPosition;
		weaponRot = weaponGo.transform.localRotation;
		weaponPosTo = normalWeaponPos;
		weaponRotTo = Quaternion.Euler(normalWeaponRot.x, normalWeaponRot.y, normalWeaponRot.z);

		depthOfFieldController.StartEffect(0.5f, 0, depthOfFieldController.EffectValue);
	}

	private void ReloadToAimExec(FSMObject self, float time)
	{
		// A factor of 1.5 gives a return of about 0.67 s; it finishes in Normal, whose enter
		// restores the normal field of view.
		float delta = (time - stateEnterTime) * 1.5f;
		bool finished = false;
		if(delta >= 1.0f) {
			delta = 1.0f;
			finished = true;
		}

		delta = DALTETECEasing.EaseOutCubic(delta, 0f, 1f, 1f);

		weaponGo.transform.localPosition = Vector3.Lerp(weaponPos, weaponPosTo, delta);
		weaponGo.transform.localRotation = Quaternion.Slerp(weaponRot, weaponRotTo, delta);

		if(finished) {
			State = (int)States.Normal;
		}
	}

	private void ReloadToAimExit(FSMObject self, float time)
	{

	}

	private void NormalToAimEnter(FSMObject self, float time)
	{
		stateEnterTime = time;
		weaponPos = weaponGo.transform.localPosition;
		weaponRot = weaponGo.transform.localRotation;
		weaponPosTo = aimWeaponPos;
		weaponRotTo = Quaternion.Euler(aimWeaponRot.x, aimWeaponRot.y, aimWeaponRot.z);

		depthOfField.focalPoint = playerCamera.gameObject.GetComponent<DepthOfField>().focalPoint;
		depthOfFieldController.StartEffect(0.3f, 1f, depthOfFieldController.EffectValue);
	}

	private void NormalToAimExec(FSMObject self, float time)
	{
		// A factor of 1.85 makes the raise last about 0.54 s, eased in and out, while the field of
		// view narrows from normal to 20.
		float delta = (time - stateEnterTime) * 1.85f;
		bool finished = false;
		if(delta >= 1.0f) {
			delta = 1.0f;
			finished = true;
		}

		delta = DALTETECEasing.EaseInOutCubic(delta, 0f, 1f, 1f);

		weaponGo.transform.localPosition = Vector3.Lerp(weaponPos, weaponPosTo, delta);
		weaponGo.transform.localRotation = Quaternion.Slerp(weaponRot, weaponRotTo, delta);
		playerCamera.fieldOfView = Mathf.Lerp(normalFieldOfView, aimFieldOfView, delta);

		if(finished) {
			State = (int)States.Aim;
		}
	}

	private void NormalToAimExit(FSMObject self, float time)
	{

	}

	private void OnVoidEnter(FSMObject self, float time)
	{
		Debug.Log("PlayerCamera OnVoidEnter");
	}

	private void OnVoidExec(FSMObject self, float time)
	{

	}

	private void OnVoidExit(FSMObject self, float time)
	{
		Debug.Log("PlayerCamera OnVoidExit");
	}

	#region EVENTS

	private void OnLevelStarted()
	{
		OnStart();
	}

	private void OnShoot()
	{
		// Starts the shot kick; it only shows while Aim's exec is running.
		shootAddiviteFieldOfViewTo = -1.0f;
	}

	#endregion EVENTS

}
