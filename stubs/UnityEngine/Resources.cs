// Stand-in for Unity 4's UnityEngine.Resources and TextAsset: assets read from the Resources folder
// beside the program (<path>.wav → AudioClip, <path>.txt → TextAsset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		/// <summary>The asset at that path under Resources (without extension), or null.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (s_Loaded.TryGetValue(path, out asset))
				return asset;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			if (File.Exists(file + ".wav"))
				asset = AudioClip.FromWav(name, File.ReadAllBytes(file + ".wav"));
			else if (File.Exists(file + ".txt"))
				asset = new TextAsset(File.ReadAllBytes(file + ".txt"));
			if ((object)asset == null)
				return null;
			asset.name = name;
			s_Loaded[path] = asset;
			return asset;
		}

		internal static void Clear() { s_Loaded.Clear(); }
	}
}
