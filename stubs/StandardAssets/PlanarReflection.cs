// Stand-in for the Unity Standard Assets planar water reflection. Nothing is rendered here, so a
// tile being rendered needs no reflection pass.
using UnityEngine;

public class PlanarReflection : MonoBehaviour
{
	public void WaterTileBeingRendered(Transform tr, Camera currentCam)
	{
	}
}
