/*
 * Snaps this object onto the PlayerCamera object's position when a level starts.
 */
using UnityEngine;

public class RadarCam : MonoBehaviour {
	
	private void OnLevelStarted() 
	{
		transform.position = GameObject.Find("PlayerCamera").transform.position;
	}
}
