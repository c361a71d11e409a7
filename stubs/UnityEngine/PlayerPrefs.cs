// Stand-in for Unity 4's UnityEngine.PlayerPrefs: kept in a text file named by the environment
// variable PLAYERPREFS_FILE (default "PlayerPrefs.txt" in the current directory), written on every
// Set and Save; lines are "kind<TAB>key<TAB>value" with kind i, f or s.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] f = line.Split('\t');
							if (f.Length != 3)
								continue;
							string key = Unescape(f[1]), v = Unescape(f[2]);
							if (f[0] == "i")
								s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
							else if (f[0] == "f")
								s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
							else
								s_Values[key] = v;
						}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in Values)
			{
				string kind = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string v = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		/// <summary>Forgets the cached values; the next use reads the file again.</summary>
		internal static void Drop() { s_Values = null; }

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length)
				{
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
