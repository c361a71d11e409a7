/*
 * Fades a full-screen sprite between clear (alpha 0) and opaque (alpha 1) using real time, so a
 * fade keeps going while game time is scaled. StartFadeIn and StartFadeOut record start and end
 * times, and Update interpolates alpha between them each frame. PauseFade and ResumeFade shift
 * both times by the paused span so the fade continues where it stopped. A fadeEndTime of -1 means
 * no fade is running.
 */
using UnityEngine;

public class Fader : MonoBehaviour {
	
	public GameObject fadeGo;
	
	private float fadeStartTime		= -1;
	
	private float fadeEndTime		= -1;
	private float fadeStartValue;
	private float fadeEndValue;
	private float fadeValue;
	
	private float timeWhenPaused;
	private bool isPaused = false;
		
	
	public void ResetFade()
	{
		fadeEndTime = -1.0f;
		fadeStartTime = -1.0f;
		fadeValue = 0.0f;
		
		fadeEndTime = -1;
		fadeGo.SetActive(false);
	}
	
	public void PauseFade()
	{
		timeWhenPaused = Time.realtimeSinceStartup;
		isPaused = true;
		fadeGo.SetActive(false);
	}
	public void ResumeFade()
	{
		// Both ends move by the paused span, which keeps the elapsed fraction unchanged.
		float pausedTime = Time.realtimeSinceStartup - timeWhenPaused;
		fadeStartTime += pausedTime;
		fadeEndTime += pausedTime;
		isPaused = false;
		fadeGo.SetActive(true);
	}

	public bool IsFading()
	{
		// A paused fade reports false even though it has not finished.
		return !isPaused && fadeEndTime > 0;
	}
	// 0 = Screen alpha clear
	// 1 = alpha opaque
	public void StartFadeOut(float duration, float startingValue )
	{
		if ( null == fadeGo ) {
			return;
		}
		fadeGo.SetActive(true);
		// A negative startingValue continues from the current alpha.
		if ( startingValue >= 0.0f ) {
			fadeValue = startingValue;
		}
	
		fadeStartTime = Time.realtimeSinceStartup;
		fadeStartValue = fadeValue;
		fadeEndValue = 1.0f;
		// The duration is scaled by the distance left to travel, so a fade-out from 0.5 with a
		// duration of 2 takes 1 second.
		fadeEndTime = fadeStartTime + duration * (fadeEndValue - fadeStartValue);
	}

	public void StartFadeIn(float duration, float startingValue )
	{
		if ( null == fadeGo ) {
			return;
		}
		fadeGo.SetActive(true);
		if ( startingValue >= 0.0f ) {
			fadeValue = startingValue;
		}
		fadeStartTime = Time.realtimeSinceStartup;
		fadeStartValue = fadeValue;
		fadeEndValue = 0.0f;
		// A fade-in from 0.4 with a duration of 2 takes 0.8 seconds. From 0, the end time equals
		// the start time, and Update jumps to the end value.
		fadeEndTime = fadeStartTime + duration * (fadeStartValue - fadeEndValue);
	}
	
	// Use this for initialization
	void Start () {
		
		GameManager.Instance.fader = this;
		float quarterScreenWidth = Screen.width / 4f;
		float quarterScreenHeight = Screen.height/ 4f;
		
		fadeGo.transform.localScale = new Vector3(quarterScreenWidth,quarterScreenHeight,1f);
		ResetFade();
	}
	
	// Update is called once per frame
	void Update () {
		if ( !fadeGo.activeSelf ) {
			return;
		}
		if(isPaused)
		{			
			return;
		}


		if ( fadeEndTime > 0 )
		{
			if ( fadeEndTime > fadeStartTime )
			{
				float currentTime = Time.realtimeSinceStartup;
				float delta = Mathf.Clamp01( (currentTime - fadeStartTime) / (fadeEndTime - fadeStartTime) );
				float deltaInv = 1.0f - delta;
				fadeValue = fadeStartValue * deltaInv + fadeEndValue * delta;
				// Past the end time, the alpha is pinned to its target and the fade ends; a
				// finished fade-in also hides the sprite.
				if ( currentTime > fadeEndTime )
				{
					fadeValue = fadeEndValue;
					fadeEndTime = -1.0f;
					if ( fadeValue <= 0.0f ) {
						fadeGo.SetActive(false);
					}
				}
			}
			else
			{
				// A zero-length fade, whose end time is not after its start time, jumps straight
				// to its target.
				fadeValue = fadeEndValue;
				fadeEndTime = -1.0f;
			}
			fadeGo.GetComponent<SpriteRenderer>().color = new Color(1,1,1,fadeValue);
		}
	}



}
