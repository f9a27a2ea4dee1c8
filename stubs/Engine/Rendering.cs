// Stand-in for the game engine (UnityEngine): cameras, textures, materials, meshes, lights, GL and
// GUI. Nothing is drawn: they keep what they are given; projections and PNG encoding are real.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Player.FindAll(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public float aspect { get { return pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } }

		private Vector2 HalfExtent(float z)
		{
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 half = HalfExtent(local.z);
			return new Vector3((local.x / half.x + 1f) * 0.5f * pixelWidth + rect.x * Screen.width,
				(local.y / half.y + 1f) * 0.5f * pixelHeight + rect.y * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector2 half = HalfExtent(p.z);
			Vector3 local = new Vector3(((p.x - rect.x * Screen.width) / pixelWidth * 2f - 1f) * half.x,
				((p.y - rect.y * Screen.height) / pixelHeight * 2f - 1f) * half.y, p.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>
		/// Empty here, unlike Unity, which renders the camera's view into its target on this call;
		/// nothing is drawn, so a later ReadPixels finds only clear pixels.
		/// </summary>
		public void Render() { }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { ARGB32, RGBA32, RGB24 }

	public class Texture2D : Texture
	{
		private Color32[] m_pixels;

		/// <summary>
		/// Format and mipmap are ignored here, unlike Unity, which allocates the texture in the
		/// given format with or without mipmaps; pixels are always kept as Color32.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipmap = false)
		{
			this.width = width;
			this.height = height;
			m_pixels = new Color32[width * height];
		}

		public void SetPixels32(Color32[] colors) { Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
		public void Apply() { }

		/// <summary>Reads from RenderTexture.active, which holds nothing drawn: the pixels turn clear.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px < width && py < height) m_pixels[py * width + px] = new Color32(0, 0, 0, 0);
				}
		}

		/// <summary>A real PNG of the pixels, 8-bit RGBA, rows from the top.</summary>
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[(width * 4 + 1) * height];
			for (int y = 0; y < height; y++)
			{
				int row = y * (width * 4 + 1);
				for (int x = 0; x < width; x++)
				{
					Color32 c = m_pixels[(height - 1 - y) * width + x];
					raw[row + 1 + x * 4] = c.r;
					raw[row + 2 + x * 4] = c.g;
					raw[row + 3 + x * 4] = c.b;
					raw[row + 4 + x * 4] = c.a;
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true)) z.Write(raw);
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			BigEndian(len, 0, (uint)data.Length);
			s.Write(len);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] sum = new byte[4];
			BigEndian(sum, 0, ~crc);
			s.Write(sum);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

		/// <summary>
		/// Allocates nothing and always reports success, where Unity creates the texture on the
		/// graphics device.
		/// </summary>
		public bool Create() { return true; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader named as asked, unlike Unity, which returns null for a name it
		/// cannot find, so a misspelt name goes unnoticed here.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			renderQueue = source.renderQueue;
			name = source.name;
		}

		public bool SetPass(int pass) { return true; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		private Color32[] m_colors = new Color32[0];

		public Color32[] colors32 { get { return (Color32[])m_colors.Clone(); } set { m_colors = (Color32[])value.Clone(); } }
		public int vertexCount { get { return vertices.Length; } }
		public void RecalculateBounds() { }

		internal Mesh Copy()
		{
			return new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), uv = (Vector2[])uv.Clone(), triangles = (int[])triangles.Clone(), m_colors = (Color32[])m_colors.Clone() };
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		private bool m_instanced;

		/// <summary>The filter's own copy of its shared mesh, made on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_instanced)
				{
					sharedMesh = sharedMesh != null ? sharedMesh.Copy() : new Mesh();
					m_instanced = true;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; m_instanced = true; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool receiveShadows = true;
		public bool castShadows = true;
		public Material sharedMaterial;
		private bool m_instanced;

		/// <summary>The renderer's own copy of its shared material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!m_instanced && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial);
					m_instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; m_instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	/// <summary>Comes with every particle system, with the engine's default particle material.</summary>
	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderer() { sharedMaterial = new Material(Shader.Find("Particles")); }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	/// <summary>
	/// Every call is empty: Unity draws immediate-mode geometry between Begin and End, while this
	/// stub draws and checks nothing.
	/// </summary>
	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Color(Color c) { }
		public static void Begin(int mode) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void End() { }
	}

	public static class GUI
	{
		public static Color color = UnityEngine.Color.white;

		/// <summary>What OnGUI drew in the last frame: each texture with its rectangle and colour.</summary>
		public static readonly List<(Texture texture, Rect rect, Color color)> drawn = new List<(Texture, Rect, Color)>();

		public static void DrawTexture(Rect position, Texture image) { drawn.Add((image, position, color)); }
	}
}
