/*
 * Steps a camera's field of view through ZoomFOVLevels on scroll-wheel or E input and eases the
 * camera toward the chosen level every frame. Index changes are ignored while the previous ease is
 * still moving. Each change retunes the SmoothMouseLook sensitivity, recoil and noise for the new
 * index. Input and easing are skipped while the master time source is paused.
 */
using UnityEngine;

public class FOVControl : MonoBehaviour 
{
	public float ZoomAmount;
	public float[] ZoomFOVLevels;
	
	private Camera m_pCamera;
	private float m_fNextFOV;
	private int m_iFOVIndex;
	private bool m_bZooming;

	// Use this for initialization
	void Start () 
	{
		m_pCamera = this.GetComponent<Camera>();
		
		m_fNextFOV = ZoomFOVLevels[0];
		m_pCamera.fieldOfView = m_fNextFOV;
		AdjustValues();
	}
	
	public int GetCurrentFOV()
	{
		return m_iFOVIndex;
	}
	
	private void UpdateZoom () 
	{
		if(m_fNextFOV == 0) return;
		
		// Each frame closes a share of the gap equal to 8 times the frame time, so at 0.02 s per
		// frame about 16% of the remaining difference is covered.
		float fDistance = (m_fNextFOV - m_pCamera.fieldOfView) * Time.deltaTime * 8;
		
		// Zooming counts as finished once a frame's step rounds to zero, and that unlocks ZoomIn
		// and ZoomOut.
		m_bZooming = Mathf.RoundToInt(fDistance) != 0;
		
		m_pCamera.fieldOfView += fDistance;
	}
	
	private void ZoomIn()
	{
		if(m_bZooming) return;
		
		m_iFOVIndex++;
		if(m_iFOVIndex > ZoomFOVLevels.Length-1)
		{
			m_iFOVIndex = ZoomFOVLevels.Length-1;
		}
		
		m_fNextFOV = ZoomFOVLevels[m_iFOVIndex];
		
		AdjustValues();
	}
	
	private void ZoomOut()
	{
		if(m_bZooming) return;
		
		m_iFOVIndex--;
		if(m_iFOVIndex < 0)
		{
			m_iFOVIndex = 0;
		}
		
		m_fNextFOV = ZoomFOVLevels[m_iFOVIndex];
		
		AdjustValues();
	}
	
	void OnEnable()
	{
		if(m_pCamera != null)
		{
			AdjustValues();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(TimeManager.Instance.MasterSource.IsPaused)
		{
			return;
		}
		
		// Scrolling down only zooms out from the last level. Pressing E steps in from level 0 to
		// the last level and then toggles between the last two levels.
		if((Input.GetAxis("Mouse ScrollWheel") < 0 || Input.GetKeyDown(KeyCode.E)) && ZoomFOVLevels.Length-1 <= m_iFOVIndex)
		{
			GameAudioManager.Instance.PlaySound("rifle_sight");
			ZoomOut();
		}
		else if((Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetKeyDown(KeyCode.E)) && ZoomFOVLevels.Length-1 > m_iFOVIndex)
		{
			//zoom in
			GameAudioManager.Instance.PlaySound("rifle_sight");
			ZoomIn();
		}
		
		UpdateZoom();
	}
	
	private void AdjustValues()
	{
		float mouseSensitivity = 15.5f;
		float noiseIntensity = 0.0045f;
		
		if(m_iFOVIndex == 1)
		{
			mouseSensitivity = 35.2f;
			noiseIntensity = 0.002f;
		}
		else if(m_iFOVIndex == 2)
		{
			mouseSensitivity = 54.8f;
			noiseIntensity = 0.0002f;
		}
		else if(m_iFOVIndex == 3)
		{
			mouseSensitivity = 75.2f;
			noiseIntensity = 0.0001f;
		}
		else if(m_iFOVIndex > 3)
		{
			mouseSensitivity = 190.2f;
			noiseIntensity = 0.0001f;
		}
		
		SmoothMouseLook.AdjustSentivity(mouseSensitivity);
		// Recoil uses the camera's current field of view rather than the target one, because the
		// ease has not run yet.
		SmoothMouseLook.SetRecoilCoeff(m_pCamera.fieldOfView/30);
		SmoothMouseLook.SetNoiseIntensity(noiseIntensity);
	}
}
