using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read once from the English strings file in Resources
/// ("name=value" per line, "\n" in a value is a new line). Keys are asked for in braces, as "{play}";
/// an unknown key is returned as it is.
/// </summary>
public class LocalizationsManager
{
	private const string STRINGS_PATH = "Localization/strings_en";

	private static LocalizationsManager ms_pInstance;

	public static LocalizationsManager Instance
	{
		get
		{
			if(ms_pInstance == null)
				ms_pInstance = new LocalizationsManager();
			return ms_pInstance;
		}
	}

	private Dictionary<string, string> m_kStrings = new Dictionary<string, string>();

	private LocalizationsManager()
	{
		TextAsset pStrings = Resources.Load(STRINGS_PATH) as TextAsset;

		foreach(string strLine in pStrings.text.Split('\n'))
		{
			int iSeparator = strLine.IndexOf('=');
			if(iSeparator <= 0)
				continue;

			string strValue = strLine.Substring(iSeparator + 1).TrimEnd('\r').Replace("\\n", "\n");
			m_kStrings["{" + strLine.Substring(0, iSeparator).Trim() + "}"] = strValue;
		}
	}

	public string GetString(string strKey)
	{
		string strValue;
		return m_kStrings.TryGetValue(strKey, out strValue) ? strValue : strKey;
	}
}
