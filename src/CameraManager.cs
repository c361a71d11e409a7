/*
 * Follows the camera's FiniteStateMachine and switches its state when game events arrive, such as
 * a slideshow start, level end, timeout or boss spawn. Awake publishes the static Instance and
 * finds the state machine on the same GameObject, so CamState can only be read after Awake.
 */
using UnityEngine;

public class CameraManager: MonoBehaviour {
	public enum CamStates {idle, wait, aim, follow, endShot, happy, slideshow, boss};
	protected FiniteStateMachine camFsm  = null;
	public CamStates CamState{
		// The order of the enum values must match the integer states the state machine uses.
		get{ return (CamStates)camFsm.State;}
	}
	public static CameraManager Instance = null;

	void Awake() {
		Instance= this;
		camFsm = gameObject.GetComponent<FiniteStateMachine>() ;
	}

	void OnStartSlideShow() {
		Debug.Log("ON START SLIDE SHOW" + camFsm);
		camFsm.State = (int)CamStates.slideshow;
	}

	void Freeze() {
		camFsm.State = (int)CamStates.slideshow;
	}

	void OnFinished() {
		camFsm.State = (int)CamStates.happy;
	}

	void OnTimeout() {
		camFsm.State = (int)CamStates.happy;
	}
	void OnSpawnBoss() {
		camFsm.State = (int)CamStates.boss;
	}

	void OnStartCamera() {
		if (camFsm.State != camFsm.startState){
			// Resets to the start state only if the camera is not already in it.
			camFsm.State = camFsm.startState;
		}
	}
	void OnLevelStarted(){}
}
