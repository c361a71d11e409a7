// Stand-in for the Unity Standard Assets water: keeps the shared water material. Nothing is
// rendered here, so a tile being rendered needs no preparation.
using UnityEngine;

public class WaterBase : MonoBehaviour
{
	public Material sharedMaterial;

	public void WaterTileBeingRendered(Transform tr, Camera currentCam)
	{
	}
}
