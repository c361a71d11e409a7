/*
 * Moves toward a target each physics step, easing the camera to a point 3 units above and 10 units
 * behind the target along z and easing its rotation to look at the target. Nothing moves until
 * SetTarget supplies a target.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
	private const float				DEFAULT_DISTANCE = 1.0f;

	public float					CameraSpeed;	
	public float					CameraRotateSpeed;
	private Transform				m_pTarget;
	
	private Vector3					m_kNextPos = Vector3.zero;
	
	public void SetTarget(GameObject kTarget)
	{
		m_pTarget = kTarget.transform;
	}
	
	private void FixedUpdate ()
	{
		if (m_pTarget != null)
		{
			Vector3 goalPos = new Vector3(m_pTarget.position.x, m_pTarget.position.y + 3, m_pTarget.position.z - 10);
			// The blend factor is CameraSpeed times the step time, so a speed of 2 at 0.02 s
			// covers 4% of the remaining gap per step.
			transform.position = Vector3.Lerp (transform.position, goalPos, CameraSpeed * Time.deltaTime);
	
	      	Vector3 newdir = m_pTarget.position - transform.position; 
		  	Quaternion rotation = Quaternion.LookRotation(newdir, Vector3.up); 
		  	transform.rotation = Quaternion.Lerp(transform.rotation, rotation, CameraRotateSpeed * Time.deltaTime); 
		}
	}
}
