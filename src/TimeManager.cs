using UnityEngine;

/// <summary>
/// Owns the game clock. Its Update advances the master source once per frame, so it is the first
/// component on the "GameManagers" object and every script reads the time of the current frame.
/// </summary>
public class TimeManager : MonoBehaviour
{
	public static TimeManager Instance = null;

	private TimeSource m_pMasterSource = new TimeSource();

	public TimeSource MasterSource
	{
		get { return m_pMasterSource; }
	}

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		m_pMasterSource.Advance(Time.deltaTime);
	}
}
