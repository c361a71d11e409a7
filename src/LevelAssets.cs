using UnityEngine;

/// <summary>
/// The level's prefabs: the two guard kinds WaypointsManager spawns and the water splash.
/// </summary>
public class LevelAssets : MonoBehaviour
{
	public GameObject WaterSplashPrefab;
	public GameObject SimpleEnemyPrefab;
	public GameObject SoldierEnemyPrefab;
}
