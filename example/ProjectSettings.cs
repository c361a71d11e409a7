/*
 * Names the tags and layer indices that the scene builders give to objects. Apply writes names for
 * the two custom layers into EngineHost.Layers, and ExampleGame calls it after EngineHost.Reset
 * and before the first scene loads.
 */
using UnityEngine;

/// <summary>
/// The project's tag and layer settings, which the Unity editor keeps beside the scenes.
/// </summary>
public static class ProjectSettings
{
	public const string TAG_GAME_MANAGERS = "GameManagers";
	public const string TAG_PLAYER = "Player";
	public const string TAG_PLAYER_CAMERA = "PlayerCamera";
	public const string TAG_MAIN_CAMERA = "MainCamera";
	public const string TAG_HUMAN = "HUMAN";
	public const string TAG_WAYPOINT = "WAYPOINT";
	public const string TAG_ALARM = "ALARM";
	public const string TAG_WAYPOINT_ROOT = "WAYPOINT_ROOT";
	public const string TAG_WALL = "WALL";
	public const string TAG_BULLET = "BULLET";
	public const string TAG_BARREL = "BARREL";
	public const string TAG_BOSS_VEHICLE = "BOSS_VEHICLE";

	/// <summary>
	/// Unity's built-in Ignore Raycast layer; bullets are put on it.
	/// </summary>
	public const int LAYER_IGNORE_RAYCAST = 2;
	public const int LAYER_BULLET_MISS = 8;
	public const int LAYER_RADAR = 9;

	public static void Apply()
	{
		// Only layers 8 and 9 are named here; layer 2 is built in.
		EngineHost.Layers[LAYER_BULLET_MISS] = "BulletMiss";
		EngineHost.Layers[LAYER_RADAR] = "RADAR";
	}
}
