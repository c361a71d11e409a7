using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the example does: the same scenes, the same typed commands, frames on the
/// simulated clock. Each test starts with its own PlayerPrefs file.
/// </summary>
public static class GameDriver
{
	public static readonly List<string> Log = new List<string>();

	public static GameManager Game
	{
		get { return GameManager.Instance; }
	}

	/// <summary>
	/// Loads the startup scene on a fresh engine, with saved progress set beforehand by prefs.
	/// </summary>
	public static void Start(Action prefs = null)
	{
		string strFile = Path.Combine(Path.GetTempPath(), "sniper-tests-prefs-" + Environment.ProcessId + ".txt");
		File.Delete(strFile);
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", strFile);
		Environment.SetEnvironmentVariable("AD_SERVER", "http://127.0.0.1:1");
		Restart(prefs);
	}

	/// <summary>
	/// Starts the program again on the same PlayerPrefs file, as a player coming back.
	/// </summary>
	public static void Restart(Action prefs = null)
	{
		Log.Clear();
		Application.RegisterLogCallback((strLog, strTrace, eType) => Log.Add(eType + ": " + strLog));
		EngineHost.Reset();
		if (prefs != null)
		{
			prefs();
			PlayerPrefs.Save();
		}
		ExampleGame.Start();
		EngineHost.Frame();
	}

	public static void Do(params string[] aCommands)
	{
		foreach (string strCommand in aCommands)
		{
			Commands.Run(strCommand);
		}
	}

	/// <summary>
	/// From the title screen through the stage choice and the briefing to the flyover of the chosen
	/// stage, then Play on the tutorial: the mission runs with the player's normal view.
	/// </summary>
	public static void StartMission()
	{
		Do("click StartPage/btPlay", "click ChoosePage/btPlay", "click BriefingPage/btContinue", "wait 1", "click PopupTutorial/btPlay", "wait 0.2");
		Assert.Equal(GameManager.GameStates.Playing, Game.GameState);
	}

	/// <summary>
	/// Left click in the normal view scopes in; the scope is up 0.54 s later.
	/// </summary>
	public static void ScopeIn()
	{
		Do("mousedown 0", "mouseup 0", "wait 0.7");
	}

	public static void Shoot()
	{
		Do("mousedown 0", "mouseup 0");
	}

	public static GameObject Find(string strPath)
	{
		GameObject go = GameObject.Find(strPath);
		Assert.True(go != null, strPath + " is not an active object");
		return go;
	}

	public static string Text(string strPath)
	{
		return Find(strPath).GetComponent<UITextField>().text;
	}

	public static Enemy Guard(string strName)
	{
		return Find(strName).GetComponent<Enemy>();
	}

	public static Enemy.States State(Enemy pGuard)
	{
		return (Enemy.States)pGuard.State;
	}

	/// <summary>
	/// The errors and exceptions logged since the start, which every test expects to be none.
	/// </summary>
	public static List<string> Errors()
	{
		return Log.FindAll(s => s.StartsWith("Error") || s.StartsWith("Exception"));
	}
}
