using UnityEngine;

/// <summary>
/// Registers the game's scenes with the engine stand-in and loads the first one, as the player does.
/// </summary>
public static class ExampleGame
{
	public static void Start()
	{
		EngineHost.Reset();
		ProjectSettings.Apply();
		EngineHost.RegisterScene("startup", StartupScene.Build);
		EngineHost.RegisterScene("empty_scene", () => { });
		EngineHost.RegisterScene("russian_harbour", LevelScene.Build);
		EngineHost.RegisterScene("villa_level", LevelScene.Build);
		EngineHost.RegisterScene("japan_level", LevelScene.Build);
		EngineHost.RegisterScene("skyscraper_level", LevelScene.Build);
		Application.LoadLevel("startup");
	}
}
