// Stand-in for the Unity Standard Assets depth of field image effect. Nothing is rendered here:
// it keeps the focus target and the blur strength the game sets, and is switched on and off.
using UnityEngine;

public class DepthOfField : MonoBehaviour
{
	public Transform focalPoint;
	public float strength;
}
