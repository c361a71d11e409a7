/*
 * Turns one typed line into a verb and its words, checks the arguments, and then acts. It either
 * acts at once (quit, show, wait) or queues one input through InputHost and advances a single
 * frame with EngineHost.Frame. Every path except quit returns true, so bad input only prints a
 * message and the read loop in Program keeps going. Show goes through the UI manager's pages and
 * popups, and ShowTexts leaves out texts that sit under a nested popup, so a popup's texts are not
 * listed again under the page or popup that holds it.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One typed command: input for the next frame, waiting, or a look at the screen.
/// </summary>
public static class Commands
{
	/// <summary>
	/// Printed by Usage whenever a verb is unknown or its numbers fail to parse.
	/// </summary>
	const string USAGE = "commands: click <name|path>, press|hold|release <key>, mousedown|mouseup <0|1>, move <dx> <dy>, scroll <d>, wait <seconds>, show, quit";

	/// <summary>
	/// Runs the command; false on quit.
	/// </summary>
	public static bool Run(string strLine)
	{
		// A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs of
		// spaces. Run relies on being given a non-blank line, as Program passes after Trim, so
		// aWords[0] exists.
		string[] aWords = strLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// strArg is the raw rest of the line from the second word on, inner spaces kept, so "click
		// Menu/My Button" hands "Menu/My Button" to Find. The search starts after the verb so that
		// "click click" finds the argument at index 6, not the verb at 0.
		string strArg = aWords.Length > 1 ? strLine.Substring(strLine.IndexOf(aWords[1], aWords[0].Length)) : string.Empty;
		KeyCode eKey;
		int iButton;
		float fX, fY;

		// Verbs match case-insensitively; "Show" and "SHOW" both reach the show case.
		string strVerb = aWords[0].ToLowerInvariant();
		switch(strVerb)
		{
			case "quit":
				return false;
			case "show":
				Show();
				return true;
			case "wait":
				if(!Number(aWords, 1, out fX))
					return Usage();
				// Wait runs the engine itself and returns early, so it skips the extra frame at
				// the end of Run.
				EngineHost.Run(fX);
				return true;
			case "click":
				// An empty argument skips Find and reports the missing object. GameObject.Find
				// returns only active objects, so inactive ones are also "no active object".
				GameObject pObject = strArg.Length > 0 ? GameObject.Find(strArg) : null;
				if(pObject == null)
				{
					Console.WriteLine("no active object named " + strArg);
					return true;
				}
				InputHost.Click(pObject);
				break;
			case "press":
			case "hold":
			case "release":
				// Enum.TryParse also accepts numeric strings, so IsDefined rejects a number that
				// names no KeyCode, such as "press 99999". A key plus extra words fails the Length
				// check.
				if(aWords.Length != 2 || !Enum.TryParse(aWords[1], true, out eKey) || !Enum.IsDefined(typeof(KeyCode), eKey))
				{
					Console.WriteLine("unknown key " + strArg);
					return true;
				}
				if(strVerb == "press")
					InputHost.PressKey(eKey);
				else if(strVerb == "hold")
					InputHost.HoldKey(eKey);
				else
					InputHost.ReleaseKey(eKey);
				break;
			case "mousedown":
			case "mouseup":
				// Only mouse buttons 0 and 1 are accepted; "mousedown 2" prints usage.
				if(aWords.Length != 2 || !int.TryParse(aWords[1], out iButton) || iButton < 0 || iButton > 1)
					return Usage();
				if(strVerb == "mousedown")
					InputHost.MouseButtonDown(iButton);
				else
					InputHost.MouseButtonUp(iButton);
				break;
			case "move":
				if(!Number(aWords, 1, out fX) || !Number(aWords, 2, out fY))
					return Usage();
				InputHost.MoveMouse(fX, fY);
				break;
			case "scroll":
				if(!Number(aWords, 1, out fX))
					return Usage();
				InputHost.Scroll(fX);
				break;
			default:
				return Usage();
		}

		// The input verbs break out of the switch to reach this, so each queued input is applied
		// in exactly one frame.
		EngineHost.Frame();
		return true;
	}

	static bool Usage()
	{
		Console.WriteLine(USAGE);
		return true;
	}

	static bool Number(string[] aWords, int iIndex, out float fValue)
	{
		fValue = 0;
		// Parsed with the invariant culture, so "0.5" works whatever the system locale. A missing
		// word returns false with fValue left at 0.
		return aWords.Length > iIndex && float.TryParse(aWords[iIndex], NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
	}

	/// <summary>
	/// Prints the active page, the open popups and the visible texts on them.
	/// </summary>
	static void Show()
	{
		// Before the startup scene has run there is no manager or UI to read.
		if(GameManager.Instance == null || GameManager.Instance.uiManager == null)
		{
			Console.WriteLine("no UI loaded");
			return;
		}

		UIManager pUI = GameManager.Instance.uiManager;
		// Includes inactive popups, collected once so ShowTexts can filter against every popup.
		UIPopup[] aPopups = pUI.GetComponentsInChildren<UIPopup>(true);
		Console.WriteLine("page: " + pUI.ActivePageName);
		foreach(UIPage pPage in pUI.GetComponentsInChildren<UIPage>(true))
		{
			// The active page is matched by object name, not by reference.
			if(pPage.name == pUI.ActivePageName)
				ShowTexts(pPage.gameObject, aPopups);
		}

		foreach(UIPopup pPopup in aPopups)
		{
			// Only popups in the UI stack are printed; "(front)" marks the one FrontPopup returns.
			if(!pUI.IsPopupInStack(pPopup.name))
				continue;
			Console.WriteLine("popup: " + pPopup.name + (pPopup == pUI.FrontPopup ? " (front)" : ""));
			ShowTexts(pPopup.gameObject, aPopups);
		}
	}

	/// <summary>
	/// The visible texts under pRoot, leaving out those of popups placed under it.
	/// </summary>
	static void ShowTexts(GameObject pRoot, UIPopup[] aPopups)
	{
		foreach(UITextField pText in pRoot.GetComponentsInChildren<UITextField>(true))
		{
			// Hidden texts and texts left empty are skipped.
			if(!pText.gameObject.activeInHierarchy || string.IsNullOrEmpty(pText.text))
				continue;
			// IsChildOf is also true for the object itself, so the popup equal to pRoot is
			// excluded from the test; otherwise a popup's own texts would all be dropped.
			if(Array.Exists(aPopups, p => p.gameObject != pRoot && pText.transform.IsChildOf(p.transform)))
				continue;
			Color kColor = pText.AppliedColor;
			// White text gets no note, pure red reads "red", and any other colour prints through
			// Color.ToString.
			string strNote = kColor == Color.white ? "" : " (" + (kColor == Color.red ? "red" : kColor.ToString()) + ")";
			// A button's label is shown under the button's name.
			string strName = pText.name == "tfLabel" ? pText.transform.parent.name : pText.name;
			// Newlines become " / " so each text stays on one output line.
			Console.WriteLine("  " + strName + ": " + pText.text.Replace("\n", " / ") + strNote);
		}
	}
}
