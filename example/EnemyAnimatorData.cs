using UnityEngine;

/// <summary>
/// The guards' animator controller asset in its plainest form: per layer the states the game checks,
/// each with the parameter conditions its transitions lead there under. The first state of a layer is
/// its default, taken when no state's conditions hold.
/// </summary>
public static class EnemyAnimatorData
{
	public static RuntimeAnimatorController Create()
	{
		RuntimeAnimatorController pController = new RuntimeAnimatorController("EnemyAnimator");

		// Layer 0: standing or walking, by the movement speed and the guard's mood.
		pController.AddState(0, "StayStateMachine.Idle", "Speed<0.1", "!Suspicious");
		pController.AddState(0, "StayStateMachine.Suspicious", "Speed<0.1", "Suspicious");
		pController.AddState(0, "WalkStateMachine.Wounded", "Speed>0.1", "Wounded");
		pController.AddState(0, "WalkStateMachine.Alerted", "Speed>0.1", "Alerted");
		pController.AddState(0, "WalkStateMachine.Normal", "Speed>0.1");

		// Layer 1: the legs' hit reactions.
		pController.AddState(1, "HitLayer.Empty", "!HitLeftLeg", "!HitRightLeg");
		pController.AddState(1, "HitLayer.HitLeftLeg", "HitLeftLeg");
		pController.AddState(1, "HitLayer.HitRightLeg", "HitRightLeg");

		// Layer 2: the arms' and body's hit reactions.
		pController.AddState(2, "HitLayerUp.Empty", "!HitLeftArm", "!HitRightArm", "!HitBody");
		pController.AddState(2, "HitLayerUp.HitLeftArm", "HitLeftArm");
		pController.AddState(2, "HitLayerUp.HitRightArm", "HitRightArm");
		pController.AddState(2, "HitLayerUp.HitBody", "HitBody");
		return pController;
	}
}
