using UnityEngine;

public class WaypointNode : MonoBehaviour
{
	//Variables that are used to choose and move to the appropriate waypoint
	public WaypointNode			NextNode;
	public WaypointNode			PrevNode;	
	public WaypointNode			HidingNode;
	//Variables that are used to stop and go for a stream
	public WaypointNode			FallingNode;
	public float				StopChance;
	public float				StopAverageTime;
	public float				SpeedDiminishFactor;
	public bool					IsHidingNode;
	public bool					IsFallingNode;


    private void Start()
    {
        renderer.enabled = false;
    }
    public float CalculateSpeed(float fSpeed)
    {
		// A factor of zero or less means no slowdown. Otherwise it scales the speed: 0.5 with
		// speed 4 gives 2.
		if (SpeedDiminishFactor <= 0.0f) {return fSpeed;}
		else {return SpeedDiminishFactor * fSpeed;}
	}
	
	public WaypointNode GetValidNode()
	{
		if (NextNode != null && PrevNode != null)
		{
			// Range(0,100) yields 0..99, so only 76..99 pick NextNode: about 24% next and 76%
			// previous.
			int iCoinFlip = Random.Range(0,100);
			if (75 < iCoinFlip)
			{
				return NextNode;
			}
			else
			{
				return PrevNode;
			}
		}
		else if (NextNode != null)
		{
			return NextNode;
		}
		else if (PrevNode != null)
		{
			return PrevNode;
		}
		// Null when the node has no neighbours, so callers must handle it.
		return null;
	}
	
	public WaypointNode GetHidingNode()
	{
		if (HidingNode != null)
		{
			return HidingNode;
		}

		return GetValidNode();
	}
	
	public Transform GetNodeTransform()
	{
		return transform;
	}
	
	/// <summary>
	/// Returns -1 when this node never waits and 0 when the roll says no stop. Otherwise it returns
	/// half to one and a half times StopAverageTime, so 2 gives 1 to 3.
	/// </summary>
	public float GetWaitTime()
	{
		if (StopChance <= 0.0f)		// If the chance is 0 or less than we don't want this node to wait
		{ return -1.0f; }
		else if (StopAverageTime <= 0) // If the Average time is 0 or less than we don't want this node to wait
		{ return -1.0f; }
		else							// This node is flexible
		{
			float fCoinFlip = Random.Range(0.0f,100.0f);
			// StopChance is read as a percent out of 100.
			if (StopChance > fCoinFlip)
			{
				return Random.Range(StopAverageTime/2, StopAverageTime*1.5f);
			}
			else
			{
				return 0.0f;
			}
		}
	}
}
