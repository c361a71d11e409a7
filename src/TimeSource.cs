/// <summary>
/// A clock that can be paused and slowed. While paused DeltaTime is 0 and TotalTime stands still;
/// TimeScale below 1 slows it down (slow motion).
/// </summary>
public class TimeSource
{
	private float m_fTotalTime = 0.0f;
	private float m_fDeltaTime = 0.0f;
	private float m_fTimeScale = 1.0f;
	private bool m_bPaused = false;

	public float TotalTime
	{
		get { return m_fTotalTime; }
	}

	public float DeltaTime
	{
		get { return m_fDeltaTime; }
	}

	public bool IsPaused
	{
		get { return m_bPaused; }
	}

	public float TimeScale
	{
		get { return m_fTimeScale; }
		set { m_fTimeScale = value; }
	}

	public void Pause()
	{
		m_bPaused = true;
	}

	public void Resume()
	{
		m_bPaused = false;
	}

	public void Advance(float fRealDeltaTime)
	{
		m_fDeltaTime = m_bPaused ? 0.0f : fRealDeltaTime * m_fTimeScale;
		m_fTotalTime += m_fDeltaTime;
	}
}
