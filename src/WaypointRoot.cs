/*
 * Groups WaypointNode children under one root that carries a setup number and soldier chances for
 * each difficulty. Start parses the setup number from the object's name and caches the child
 * nodes. GetStartNode then returns StartNode when it is assigned, or otherwise searches the cache
 * for a node that is neither a hiding node nor a falling node.
 */
using UnityEngine;

public class WaypointRoot : MonoBehaviour
{
	public WaypointNode			StartNode;
	
	public int		easySoldierProbability		= 50;
	public int		mediumSoldierProbability	= 50;
	public int		hardSoldierProbability		= 50;

	
	private WaypointNode[]		m_aWaypoints;

    private int m_iSetup = -1;

    public int GetSetup()
    {
        return m_iSetup;
    }

    private void Start()
    {
        // The name needs an underscore followed by an integer, so "Root_3" gives setup 3; any
        // other form makes this line throw.
        m_iSetup = int.Parse(name.Split('_')[1]);

        int childCount = transform.childCount;
        m_aWaypoints = new WaypointNode[childCount];
        for (int i = 0; i < childCount; i++)
            m_aWaypoints[i] = transform.GetChild(i).gameObject.GetComponent<WaypointNode>();

        renderer.enabled = false;
    }

    public WaypointNode GetStartNode()
    {
        Debug.Log("GetStartNode " + gameObject.name);
        if (StartNode != null)
            return StartNode;
        else
        {
            int iStartNode = Random.Range(0, m_aWaypoints.Length);
            int iTriesCount = 0;
            // Starts at a random child and walks forward, wrapping to index 0, and returns null
            // after 25 checks.
            while (true)
            {
                iTriesCount++;
                if (iTriesCount > 25)	//trying 25 times to find a node
                {
                    Debug.LogError("some error in WaypointRoot ..." + gameObject.name);
                    return null; // we tried 25 times to find a start node, but failed for some reason
                }
                WaypointNode startNodeTemp = m_aWaypoints[iStartNode];
                if (!startNodeTemp.IsFallingNode && !startNodeTemp.IsHidingNode)
                {
                    return startNodeTemp;
                }
                else
                {
                    iStartNode++;
                    if (iStartNode >= m_aWaypoints.Length)
                        iStartNode = 0;
                }
            }
        }
    }
}
