using UnityEngine;
using System.Collections.Generic;

public class EnemyAnimatorController : MonoBehaviour {
	private Enemy enemy;
	
	private Animator anim;
	
	private float hitTime;
	private float ragdollTime;
	private float impactTime;
	private Rigidbody impactRb;
	private Vector3 impactForce;
	private bool standUp;
	
	private bool hitRightArm, hitLeftArm, hitBody, hitRightLeg, hitLeftLeg;
	private float hitAngle;
	
	public Rigidbody HeadRigidBody;
	
	float doSomethingTimer = -1.0f;
	/// <summary>
	/// Negative means no speed has been rolled for the current Suspicious state; Update re-rolls
	/// once on entering it and resets this on leaving.
	/// </summary>
	float suspiciousAnimSpeed = -1.0f;
	float animatorSpeed = 1.0f;
	float enemySpeedForAnimation = 1.0f;
	
	// Hit states
	public static int HitLeftLegStateId = Animator.StringToHash("HitLayer.HitLeftLeg");
	public static int HitRightLegStateId = Animator.StringToHash("HitLayer.HitRightLeg");
	public static int HitLeftArmStateId = Animator.StringToHash("HitLayerUp.HitLeftArm");
	public static int HitRightArmStateId = Animator.StringToHash("HitLayerUp.HitRightArm");
	public static int HitBodyStateId = Animator.StringToHash("HitLayerUp.HitBody");
	
	public static int SuspiciousStateId = Animator.StringToHash("StayStateMachine.Suspicious");
	
	public static int WalkAlertedStateId = Animator.StringToHash("WalkStateMachine.Alerted");
	public static int WalkNormalStateId = Animator.StringToHash("WalkStateMachine.Normal");
	public static int WalkWoundedStateId = Animator.StringToHash("WalkStateMachine.Wounded");
	
	public Animator GetAnimator() {
		return anim;
	}
	
	public float EnemySpeedForAnimation {
		get {
			return enemySpeedForAnimation;
		}
	}
	
	public enum RagdollState
	{
		animated,	// Like when the character is walking around.
		ragdolled,	// Like after the character died or fallen off something high
		blendToAnim	// When mechanim has to take over again and blend with the ragdoll like after the character ragdolled and needs to get up 
	}
	
	#region Ragdoll
	
	public class BodyPart {
		public Transform transform;
		public Vector3 storedPosition;	// Position of the body part relative to the transform in the animation
		public Quaternion storedRotation; // Rotation that the bodypart should have in the animation
	}
	List<BodyPart> bodyParts = new List<BodyPart>();
	RagdollState ragdollState = RagdollState.animated;
	Vector3 ragdolledHipPosition, ragdolledHeadPosition, ragdolledFeetPosition;
	/// <summary>
	/// Blending starts after mecanimToGetUpTransitionTime has passed, so the full handover takes
	/// that time plus this one.
	/// </summary>
	float ragdollToMecanimBlendTime = 0.5f; 	// how long to blend between ragdolled and animated states
	float mecanimToGetUpTransitionTime = 0.05f;	// how long to make sure the ragdoll pose can transition to the animator's get up pose
	float ragdollingEndTime = -1; 				// Treat this as a constant once we start the transition
	
	// Public property so that things like gun-hit detectors can know if they should apply an impact force
	// Returns true if ragdolled
	public bool Ragdolled
	{
		get {
			// Both ragdolled and blendToAnim count as ragdolled, so a body still blending back is
			// reported as ragdolled.
			return !( (ragdollState == RagdollState.animated) );
		}
		set {
			if ( value )
			{
				// If already ragdolled, no need to set it up again
				if (ragdollState == RagdollState.animated)
				{
					// Disable kinematic since we're going to let the Rigidbodies react to the world
					SetKinematic(false);
					
					// Disable the Mecanim Animator
					anim.enabled = false;
					
					ragdollState = RagdollState.ragdolled;
				}
			} else if ( ragdollState == RagdollState.ragdolled )
			{
				// Enable kinematic since the animator takes over again
				SetKinematic(true);
				
				// Enable the Mecanim Animator
				ragdollingEndTime = TimeManager.Instance.MasterSource.TotalTime;
				anim.enabled = true;
				ragdollState = RagdollState.blendToAnim;
				
				// Store the state of all the body parts in matching arrays right before
				// Mecanim gets to update the transforms
				foreach (BodyPart b in bodyParts) {
					b.storedRotation = b.transform.rotation;
					b.storedPosition = b.transform.position;
				}
				
				// The mean of the toes gives a feet point; with the head it fixes the direction
				// the ragdoll lies in, and the hips fix where the root must move.
				ragdolledFeetPosition = 0.5f * (anim.GetBoneTransform(HumanBodyBones.LeftToes).position + anim.GetBoneTransform(HumanBodyBones.RightToes).position);
				ragdolledHeadPosition = anim.GetBoneTransform(HumanBodyBones.Head).position;
				ragdolledHipPosition = anim.GetBoneTransform(HumanBodyBones.Hips).position;
			}
		}
	}
	
	void SetKinematic(bool value) {
		Rigidbody [] bodies = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in bodies) {
			rb.isKinematic = value;
		}		
	}
	
	#endregion
	
	void Awake () {
		enemy = GetComponent<Enemy>();
		anim = GetComponent<Animator>();
		
		hitTime = -1.0f;
		// Never read; OnHit overwrites it with 0.35 or 0.05.
		ragdollTime = 0.75f;
		impactTime = -1.0f;
		animatorSpeed = 1.0f;
		enemySpeedForAnimation = 1.0f;
	}
	
	void Start () {
		anim.SetFloat("Speed", 0);
		anim.SetBool("Hide", false);
		anim.SetBool("Suspicious", false);
		anim.SetBool("Wounded", false);
		anim.SetBool("Alerted", false);
		
		anim.SetBool("HitLeftArm", false);
		anim.SetBool("HitRightArm", false);
		anim.SetBool("HitBody", false);
		anim.SetBool("HitLeftLeg", false);
		anim.SetBool("HitRightLeg", false);
		anim.SetFloat("HitAngle", hitAngle);
		
		anim.SetBool("DoSomething", false);
		anim.SetBool("WatchLeft", false);
		anim.SetBool("WatchRight", false);
		
		// Stage index 2 picks the Jetsky boss pose; bosses on every other stage use the Boss pose.
		anim.SetBool("Jetsky", enemy.IsBoss && GameManager.CurrentStage.StageIndex == 2);
		anim.SetBool("Boss", enemy.IsBoss && !(GameManager.CurrentStage.StageIndex == 2));
		
		hitRightArm = false;
		hitLeftArm = false;
		hitBody = false;
		hitRightLeg = false;
		hitLeftLeg = false;
		
		SetKinematic(true);
		
		// Collect the bodies after SetKinematic so that every rigidbody child is a blended body
		// part; the root is skipped at blend time if it has one.
		Rigidbody [] bodies = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in bodies) {
			BodyPart bodyPart = new BodyPart();
			bodyPart.transform = rb.transform;
			bodyParts.Add(bodyPart);
		}
	}
	
	void Update () {
		if ( !enemy.Initialized) return;
		
		if ( enemy.Predictioning) return;
		
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// if dead, apply the last bullet force to the body and finish the update
		if ( enemy.IsDead) {
			enemySpeedForAnimation = 0.0f;
			if (impactTime > 0.0f) {
				// The dead body is pushed every frame for 0.2 seconds after the hit.
				// VelocityChange ignores mass, so at 60 fps the bullet adds about 12 x 2.75 = 33
				// units of velocity.
				if ((totalTime - impactTime) < 0.2f) {
					impactRb.AddForce(impactForce, ForceMode.VelocityChange);
				}
				else {
					impactTime = -1.0f;
				}
			}		
			return;
		}
		
		enemySpeedForAnimation = 0.0f;
		if (anim.GetCurrentAnimatorStateInfo(0).nameHash == WalkNormalStateId ||
			anim.GetCurrentAnimatorStateInfo(0).nameHash == WalkAlertedStateId ||
			anim.GetCurrentAnimatorStateInfo(0).nameHash == WalkWoundedStateId
			)
		{
			enemySpeedForAnimation = 1.0f;
		}
		
		// The speed set here comes from last frame's Suspicious check below, so a new random speed
		// shows up one frame late.
		anim.speed = GameManager.BulletTimeCoeff * this.animatorSpeed;
		
		if (anim.GetCurrentAnimatorStateInfo(0).nameHash == SuspiciousStateId) {
			if (suspiciousAnimSpeed < 0.0f) {		
				suspiciousAnimSpeed = Random.Range(0.75f, 1.15f);
				this.animatorSpeed = suspiciousAnimSpeed;
			}
		}
		else {
			this.animatorSpeed = 1.0f;
			suspiciousAnimSpeed = -1.0f;
		}
		
		// Update animation params
		Enemy.States enemyState = (Enemy.States)enemy.State;
		
		float speed = enemy.IsHidden() ? 0.0f : enemy.GetMovementSpeed();
		
		speed = Mathf.Clamp(speed, 0.0f, 2.0f);
		
		// A speed of exactly 0.1 is moved to 0.11, so it never sits on the 0.1 value and counts as
		// moving in the idle check below.
		if (Mathf.Abs(speed - 0.1f) < float.Epsilon) speed = 0.11f;
		
		bool hide = enemy.IsHidden();
		// Any health under 100 counts as wounded, and the wounded flag turns off suspicious and
		// alerted.
		bool wounded = enemy.Health < 100;
		bool suspicious = (enemyState == Enemy.States.SUSPICIOUS) && (!wounded);
		bool alerted = (enemyState == Enemy.States.ALERT) && !hide && !wounded;
		
		// Note : bosses use a fixed gun so no walking needed.
		if(enemy.IsBoss) speed = 0.0f;
		
		anim.SetFloat("Speed", speed);
		
		anim.SetBool("Hide", hide);
		anim.SetBool("Suspicious", suspicious);
		anim.SetBool("Wounded", wounded);
		anim.SetBool("Alerted", alerted);
		
		// Behaviours
		
		if(hitLeftArm) {
			// Each hit flag stays set until the hit layer reaches its state: layer 2 for arms and
			// body, layer 1 for legs. The bool is then cleared so the reaction plays once.
			if(anim.GetCurrentAnimatorStateInfo(2).nameHash == HitLeftArmStateId) {
				hitLeftArm = false;
			}
		}
		
		if(hitRightArm) {
			if(anim.GetCurrentAnimatorStateInfo(2).nameHash == HitRightArmStateId) {
				hitRightArm = false;
			}
		}
		
		if(hitBody) {
			if(anim.GetCurrentAnimatorStateInfo(2).nameHash == HitBodyStateId) {
				hitBody = false;
			}
		}
		
		if(hitLeftLeg) {
			if(anim.GetCurrentAnimatorStateInfo(1).nameHash == HitLeftLegStateId) {
				hitLeftLeg = false;
			}
		}
		
		if(hitRightLeg) {
			if(anim.GetCurrentAnimatorStateInfo(1).nameHash == HitRightLegStateId) {
				hitRightLeg = false;
			}
		}
		
		anim.SetBool("HitLeftArm", hitLeftArm);
		anim.SetBool("HitRightArm", hitRightArm);
		anim.SetBool("HitBody", hitBody);
		anim.SetBool("HitLeftLeg", hitLeftLeg);
		anim.SetBool("HitRightLeg", hitRightLeg);
		
		bool hit = hitLeftArm || hitRightArm || hitBody || hitLeftLeg || hitRightLeg;
		
		anim.SetBool("Hit", hit);
		
		// Do Something
		bool doSomething = false;
		bool watchL = false;
		bool watchR = false;
		
		// The idle fidget only fires when the timer has run out. Starting at -1 lets the first one
		// fire at once.
		if (enemy.Health >= 100 &&
			speed < 0.1f &&
			!hide &&
			!suspicious &&
			!wounded &&
			!alerted &&
			((totalTime - doSomethingTimer) > 0.0f)
			)
		{
			doSomething = true;
			
			// Do something with a random interval between 6 and 12
			doSomethingTimer = totalTime + Random.Range(6.0f, 12.0f);
			
			// Random.Range over ints excludes 100, so 51..99 (49 of 100) looks left and 0..50 (51
			// of 100) looks right.
			if (Random.Range(0, 100) > 50) { 
				watchL = true;
			}
			else {
				watchR = true;
			}
		}
		
		anim.SetBool("DoSomething", doSomething);
		anim.SetBool("WatchLeft", watchL);
		anim.SetBool("WatchRight", watchR);		
	}
	
	void LateUpdate () {
		// Blend from ragdoll to animated.
		if (ragdollState == RagdollState.blendToAnim)
		{
			// If mecanim is in get up from back or get up from front animation, wait until
			// the animation get up animation is in the end state. This is determined
			// by mecanimToGetUpTransitionTime. When this is small, it is likely the get up animation is
			// no longer in its start state when Ragdolled is set to false, and this may cause pops in the animation
			if (TimeManager.Instance.MasterSource.TotalTime <= ragdollingEndTime + mecanimToGetUpTransitionTime)
			{
				Vector3 hipOffset = ragdolledHipPosition - anim.GetBoneTransform(HumanBodyBones.Hips).position;
				
				// Find the ground height below the ragdolled root position
				Vector3 positionOffset = transform.position + hipOffset; 
				// RaycastAll also hits the enemy's own colliders; those are filtered out below.
				RaycastHit[] hits = Physics.RaycastAll(new Ray(positionOffset, -Vector3.up));
				// With y starting at 0, the root is never placed below world height zero, even if
				// all ground hits are lower.
				positionOffset.y = 0;
				
				// Now, find the maximum height of all the raycast ground heights.
				foreach (RaycastHit hit in hits) {
					if (!hit.transform.IsChildOf(transform))
						positionOffset.y = Mathf.Max(positionOffset.y, hit.point.y);
				}
				transform.position = positionOffset;
				
				// Now modify the root rotation so that the spine will pass the correct direction
				Vector3 ragdolledDirection = ragdolledHeadPosition - ragdolledFeetPosition;
				ragdolledDirection.y = 0;
				
				Vector3 meanFeetPosition = 0.5f * (anim.GetBoneTransform(HumanBodyBones.LeftFoot).position + anim.GetBoneTransform(HumanBodyBones.RightFoot).position);
				Vector3 animatedDirection = anim.GetBoneTransform(HumanBodyBones.Head).position - meanFeetPosition;
				animatedDirection.y = 0;
				
				// Apply the rotation change to the transform's rotation
				transform.rotation *= Quaternion.FromToRotation(animatedDirection.normalized, ragdolledDirection.normalized);
			}
			
			// Now we can calculate the blending. Transitioning from a ragdolled state to an animation is achieved
			// by blending between the stored absolute rotations and the animated absolute rotations.
			float blendAmount = 1.0f - (TimeManager.Instance.MasterSource.TotalTime - ragdollingEndTime - mecanimToGetUpTransitionTime) / ragdollToMecanimBlendTime;
			blendAmount = Mathf.Clamp01(blendAmount);
			
			foreach (BodyPart b in bodyParts) {
				// The root keeps the position and rotation set above and is never blended.
				if (b.transform != transform)   // Special case the root since we want to maintain our position in the world
				{
					// The hips also blend their position
					if (b.transform == anim.GetBoneTransform(HumanBodyBones.Hips))
					{
						b.transform.position = Vector3.Lerp(b.transform.position, b.storedPosition, blendAmount);
					}
					
					b.transform.rotation = Quaternion.Slerp(b.transform.rotation, b.storedRotation, blendAmount);
				} 
			}
			
			// If the blending has ended, transition to the Animator control
			if (blendAmount <= 0) 
				ragdollState = RagdollState.animated;
		}
	}	
	
	#region Hit animations
	
	public void OnBarrelSmokeHit () {
		impactRb = HeadRigidBody;
		impactTime = TimeManager.Instance.MasterSource.TotalTime;
		impactForce = Vector3.down * 5f;
		
		Ragdolled = true;
	}	
	
	public void OnHit(Bullet pBullet) {
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		impactRb = pBullet.Hit.transform.GetComponent<Rigidbody>();
		impactForce = pBullet.CurrentVel.normalized * 2.75f;
		impactTime = totalTime;
		hitTime = totalTime;
		
		// Hits below 0.75 above the root count as low. They set a longer ragdoll and get-up
		// transition time than high hits.
		if (pBullet.Hit.collider.gameObject.transform.position.y < (transform.position.y + 0.75f)) {
			standUp = true;
			ragdollTime = 0.35f;
			mecanimToGetUpTransitionTime = 0.35f;
		}
		else {
			standUp = false;
			ragdollTime = 0.05f;
			mecanimToGetUpTransitionTime = 0.15f;
		}
		
		// Only a killing hit ragdolls; living enemies play the hit reaction layers instead.
		Ragdolled = this.enemy.IsDead;
		
		Vector3 impactForceXZ = new Vector3(pBullet.CurrentVel.x, 0, pBullet.CurrentVel.z);
		
		// Signed angle between the back of the body and the impact direction
		impactForceXZ.Normalize();
		// Sign: a positive cross product y (hit from one side) makes the angle negative, giving a
		// range of -180..180 for the HitAngle parameter.
		hitAngle = Vector3.Angle(-transform.forward, impactForceXZ);
		if (Vector3.Cross(-transform.forward, impactForceXZ).y > 0.0f) {
			hitAngle = -hitAngle;
		}
		
		// Body part is matched by collider name prefix; names matching none leave all hit flags
		// false.
		hitRightArm = pBullet.Hit.collider.gameObject.name.StartsWith("arm_R");
		hitLeftArm = pBullet.Hit.collider.gameObject.name.StartsWith("arm_L");
		hitBody = pBullet.Hit.collider.gameObject.name.StartsWith("spine") || pBullet.Hit.collider.gameObject.name.StartsWith("ROOT");
		hitRightLeg = pBullet.Hit.collider.gameObject.name.StartsWith("leg_R");
		hitLeftLeg = pBullet.Hit.collider.gameObject.name.StartsWith("leg_L");
		
		Debug.Log("*** EnemyAnimatorController OnHit impactTarget "+ pBullet.Hit.transform.gameObject.name +" impactTargetPosition= "+ impactRb.transform.position +" enemyPos= "+ transform.position +" standUp "+ standUp);
	}
	#endregion
}
