using UnityEngine;

/// <summary>
/// Turns the player camera with the mouse within the stage's view limits, with a slight sway and a
/// recoil kick on each shot. A higher sensitivity value turns the view slower (the scope's zoom).
/// </summary>
public class SmoothMouseLook : MonoBehaviour
{
	/// <summary>
	/// Degrees per unit of mouse axis at a sensitivity of 1.
	/// </summary>
	const float SPEED = 3.0f;
	const float SMOOTHING = 15.0f;
	const float RECOIL_RECOVERY = 8.0f;

	static float ms_fSensitivity = 1.5f;
	static float ms_fNoiseIntensity = 0.0025f;
	static float ms_fRecoilCoeff = 1.0f;

	private float m_fYaw;
	private float m_fPitch;
	private float m_fTargetYaw;
	private float m_fTargetPitch;
	private float m_fRecoil;

	public static void AdjustSentivity(float fSensitivity)
	{
		ms_fSensitivity = fSensitivity;
	}

	/// <summary>
	/// Size of the sway, in radians.
	/// </summary>
	public static void SetNoiseIntensity(float fIntensity)
	{
		ms_fNoiseIntensity = fIntensity;
	}

	public static void SetRecoilCoeff(float fCoeff)
	{
		ms_fRecoilCoeff = fCoeff;
	}

	void Start()
	{
		m_fTargetPitch = m_fPitch = Mathf.DeltaAngle(0, transform.localEulerAngles.x);
		m_fTargetYaw = m_fYaw = Mathf.DeltaAngle(0, transform.localEulerAngles.y);
	}

	void Update()
	{
		if(TimeManager.Instance.MasterSource.IsPaused) return;

		float fDeltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float fTime = TimeManager.Instance.MasterSource.TotalTime;
		StageData pStage = GameManager.CurrentStage;

		m_fTargetYaw = Mathf.Clamp(m_fTargetYaw + Input.GetAxis("Mouse X") * SPEED / ms_fSensitivity, pStage.MinRotationY, pStage.MaxRotationY);
		m_fTargetPitch = Mathf.Clamp(m_fTargetPitch - Input.GetAxis("Mouse Y") * SPEED / ms_fSensitivity, pStage.MinRotationX, pStage.MaxRotationX);

		m_fYaw = Mathf.Lerp(m_fYaw, m_fTargetYaw, fDeltaTime * SMOOTHING);
		m_fPitch = Mathf.Lerp(m_fPitch, m_fTargetPitch, fDeltaTime * SMOOTHING);
		m_fRecoil = Mathf.Lerp(m_fRecoil, 0, fDeltaTime * RECOIL_RECOVERY);

		float fSwayX = Mathf.Sin(fTime * 1.3f) * ms_fNoiseIntensity * Mathf.Rad2Deg;
		float fSwayY = Mathf.Cos(fTime * 0.9f) * ms_fNoiseIntensity * Mathf.Rad2Deg;

		transform.localRotation = Quaternion.Euler(m_fPitch - m_fRecoil + fSwayX, m_fYaw + fSwayY, 0);
	}

	private void OnShoot()
	{
		// The kick pitches the view up; Update eases it back.
		m_fRecoil += ms_fRecoilCoeff * GameManager.CurrentWeapon.Recoil;
	}
}
