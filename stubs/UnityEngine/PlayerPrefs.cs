// Stand-in for Unity 4's UnityEngine.PlayerPrefs: kept in a text file named by the environment
// variable PLAYERPREFS_FILE (default "PlayerPrefs.txt" in the current directory), written on every
// Set and Save; lines are "key<TAB>value" (the game saves ints only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_Values;

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; }
		}

		static Dictionary<string, int> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] f = line.Split('\t');
							int v;
							if (f.Length == 2 && int.TryParse(f[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
								s_Values[f[0]] = v;
						}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key, int defaultValue) { int v; return Values.TryGetValue(key, out v) ? v : defaultValue; }

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, int> p in Values)
				sb.Append(p.Key).Append('\t').Append(p.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString());
		}

		/// <summary>Forgets the cached values; the next use reads the file again.</summary>
		internal static void Drop() { s_Values = null; }
	}
}
