/*
 * Animates the strength of a DepthOfField component on the same object over real time. StartEffect
 * enables the component and records a start value, a target value and an end time. Once
 * OnLevelStarted has been received, Update blends linearly between the two values and writes the
 * result to the strength. When a transition settles at zero or below, the component is switched
 * off again; ResetEffect does the same immediately.
 */
using UnityEngine;

public class DepthOfFieldController : MonoBehaviour {
	
	
	protected bool						started = false;
	protected DepthOfField				depthOfField;	
	
	
	protected bool						effectInTransition = false;
	
	private float						effectStartValue;
	private float						effectEndValue;	
	private float						effectValue;
	private float						effectEndTime = -1.0f;
	private float						effectStartTime = -1.0f;

	
	public float EffectValue
	{get{return effectValue;}}
	public bool EffectInTransition
	{get{return effectInTransition;}}
	
	//-------------------------------------------
	public void ResetEffect()
	{
		effectEndTime = -1;
		effectStartTime = -1;
		effectValue = 0;
		effectEndTime = -1;
		effectInTransition = false;
		depthOfField.enabled = false;
	}
	
	public void StartEffect(float duration, float effectValueTo, float startingValue)
	{
		depthOfField.enabled = true;
		effectInTransition = true;
		
		// A negative startingValue keeps the current value as the starting point.
		if (startingValue >= 0)
			effectValue = startingValue;
		effectStartTime = Time.realtimeSinceStartup;
		effectStartValue = effectValue;
		effectEndValue = effectValueTo;	
		// The duration is scaled by the distance to travel, so a duration of 2 going from 0 to 0.5
		// ends 1 second after the start.
		effectEndTime = effectStartTime + duration * Mathf.Abs(effectEndValue - effectStartValue);
	}
	//-------------------------------------------
	
	void Start() {
		depthOfField = GetComponent<DepthOfField>();
		ResetEffect();
	}
	
	
	void Update() {
		
		if (!started) return;
		
		if (effectInTransition)
		{
			if (effectEndTime > 0)	//if there is an active effect
			{
				// If the end time is not after the start, because the duration is zero or the
				// values are equal, the value jumps straight to the target.
				if (effectEndTime > effectStartTime)
				{
					float currentTime = Time.realtimeSinceStartup;
					float delta = Mathf.Clamp01( (currentTime - effectStartTime) / (effectEndTime - effectStartTime));
					float deltaInv = 1.0f - delta;
					effectValue = effectStartValue * deltaInv + effectEndValue * delta;
		
					if (currentTime > effectEndTime)
					{
						effectValue = effectEndValue;
						effectEndTime = -1;
						if (effectValue <= 0)
						{
							 effectInTransition = false;
							 depthOfField.enabled = false;
						}
					}
				}
				else
				{
					effectValue = effectEndValue;
					effectEndTime = -1;
					if (effectValue <= 0)
					{
						 effectInTransition = false;
						 depthOfField.enabled = false;
					}
				}
				depthOfField.strength = effectValue;
			}
		}		
	}
	
	void OnLevelStarted()
	{
		started = true;
	}
}
