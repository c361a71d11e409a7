using UnityEngine;

/// <summary>
/// Slow motion ("rallenty") of the master clock. StartRallenty scales the clock for fDuration
/// seconds of the slowed clock; ResetRallenty, or the end of that time, restores normal speed.
/// </summary>
public class RallentyManager : MonoBehaviour
{
	public static RallentyManager Instance = null;

	private float m_fEndTime = -1.0f;

	void Awake()
	{
		Instance = this;
	}

	public void StartRallenty(float fDuration, float fTimeScale)
	{
		TimeSource pSource = TimeManager.Instance.MasterSource;
		pSource.TimeScale = fTimeScale;
		m_fEndTime = pSource.TotalTime + fDuration;
	}

	public void ResetRallenty()
	{
		TimeManager.Instance.MasterSource.TimeScale = 1.0f;
		m_fEndTime = -1.0f;
	}

	void Update()
	{
		if (m_fEndTime > 0.0f && TimeManager.Instance.MasterSource.TotalTime >= m_fEndTime)
		{
			ResetRallenty();
		}
	}
}
