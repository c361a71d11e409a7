// Stand-in for Unity 4's rendering types: nothing is drawn. Renderers, materials, textures, sprites
// and lights keep their values; Camera maps between world and viewport from its pose and field of
// view; Texture2D.LoadImage reads the size of PNG/JPEG data; Screen is 960x600.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 600; } }
	}

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int anisoLevel = 1;
		public float mipMapBias;
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Takes the size of PNG (IHDR) or JPEG (SOF0/SOF2) data; false for other bytes.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!PngSize(data, out w, out h) && !JpegSize(data, out w, out h))
				return false;
			width = w;
			height = h;
			return true;
		}

		/// <summary>Uploads the pixels to the graphics card: nothing to do without one.</summary>
		public void Apply(bool updateMipmaps) { }

		static int BigEndian(byte[] d, int at, int bytes)
		{
			int v = 0;
			for (int i = 0; i < bytes; i++)
				v = (v << 8) | d[at + i];
			return v;
		}

		static bool PngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d == null || d.Length < 24 || d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R')
				return false;
			for (int i = 0; i < sig.Length; i++)
				if (d[i] != sig[i])
					return false;
			w = BigEndian(d, 16, 4);
			h = BigEndian(d, 20, 4);
			return true;
		}

		static bool JpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int pos = 2;
			while (pos + 4 <= d.Length)
			{
				if (d[pos] != 0xFF)
					return false;
				byte marker = d[pos + 1];
				if (marker == 0xFF)
				{
					pos++;
					continue;
				}
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
				{
					pos += 2;
					continue;
				}
				if (marker == 0xD9 || marker == 0xDA)
					return false;
				int length = BigEndian(d, pos + 2, 2);
				if ((marker == 0xC0 || marker == 0xC2) && pos + 9 <= d.Length)
				{
					h = BigEndian(d, pos + 5, 2);
					w = BigEndian(d, pos + 7, 2);
					return true;
				}
				pos += 2 + length;
			}
			return false;
		}
	}

	/// <summary>A sprite: a placeholder; nothing is drawn.</summary>
	public sealed class Sprite : Object
	{
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
	}

	public sealed class Material : Object
	{
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		/// <summary>Unity 4's constructor from shader source; the text is kept as the shader name.</summary>
		public Material(string contents) { name = contents; }

		public Material(Material source)
		{
			name = source.name;
			foreach (KeyValuePair<string, Texture> p in source.m_Textures)
				m_Textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector4> p in source.m_Vectors)
				m_Vectors[p.Key] = p.Value;
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_Material;
		bool m_Instanced;
		public string sortingLayerName = "Default";
		public int sortingOrder;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }

		/// <summary>As Unity: the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!m_Instanced && (object)m_Material != null)
				{
					m_Material = new Material(m_Material);
					m_Instanced = true;
				}
				return m_Material;
			}
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			Renderer r = (Renderer)src;
			m_Enabled = r.m_Enabled;
			m_Material = r.m_Instanced && (object)r.m_Material != null ? new Material(r.m_Material) : r.m_Material;
			m_Instanced = r.m_Instanced;
			sortingLayerName = r.sortingLayerName;
			sortingOrder = r.sortingOrder;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			sprite = ((SpriteRenderer)src).sprite;
			color = ((SpriteRenderer)src).color;
		}
	}

	public sealed class Light : Behaviour { }

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int cullingMask = -1;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The camera being rendered: the last enabled camera on an active object, or null.</summary>
		public static Camera current
		{
			get { return EngineHost.LiveComponents<Camera>().FindLast(c => c.enabled); }
		}

		/// <summary>x, y in 0..1 across the view, z the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = local.z;
			return new Vector3(0.5f + local.x / (z * halfH * aspect) * 0.5f, 0.5f + local.y / (z * halfH) * 0.5f, z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = position.z;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfH * aspect * z, (position.y - 0.5f) * 2f * halfH * z, z);
			return transform.position + transform.rotation * local;
		}
	}
}
