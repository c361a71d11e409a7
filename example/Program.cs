using System;
using UnityEngine;

/// <summary>
/// The start: loads the game, then turns the commands typed on standard input into the player's input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Application.RegisterLogCallback(OnLog);
		ExampleGame.Start();
		EngineHost.Frame();

		string strLine;
		while((strLine = Console.ReadLine()) != null)
		{
			strLine = strLine.Trim();
			if(strLine.Length == 0 || strLine.StartsWith("#"))
				continue;

			Console.WriteLine("> " + strLine);
			if(!Commands.Run(strLine))
				break;
		}
	}

	static void OnLog(string strCondition, string strStackTrace, LogType eType)
	{
		switch(eType)
		{
			case LogType.Log:
				Console.WriteLine(strCondition);
				break;
			case LogType.Exception:
				Console.WriteLine("!! EXCEPTION: " + strCondition + "\n" + strStackTrace);
				break;
			default:
				Console.WriteLine("!! " + eType.ToString().ToUpperInvariant() + ": " + strCondition);
				break;
		}
	}
}
