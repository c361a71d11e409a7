/*
 * Displays an integer as up to ten lit point objects, statPoint0 to statPoint9, cached in Awake.
 */
using UnityEngine;

public class StatBar : MonoBehaviour
{
	const int TOTAL_POINTS = 10; 
	
	GameObject[] StatPoints;
	
	void Awake()
	{
		this.StatPoints = new GameObject[TOTAL_POINTS];
		for(int i=0;i<TOTAL_POINTS;i++)
		{
			this.StatPoints[i] = transform.FindChild("statPoint"+i).gameObject;
		}
	}
	
	public void Setup(int iValue)
	{
		for(int i=0;i<TOTAL_POINTS;i++)
		{
			// Value 3 lights points 0 to 2.
			StatPoints[i].SetActive(iValue > i);
		}
	}
	
}
