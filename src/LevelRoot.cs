using UnityEngine;

/// <summary>
/// The level's root object: spawned guards and dead bodies are parented to it.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	public static LevelRoot Instance = null;

	void Awake()
	{
		Instance = this;
	}
}
