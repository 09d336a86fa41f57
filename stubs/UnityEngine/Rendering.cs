// Stands in for Unity's rendering (renderers, meshes, materials, textures, cameras, fog, gizmos): values are kept, nothing is drawn.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// a blank one, as Resources loads
		internal Texture2D() { }

		// Nothing is ever rendered, so every pixel is and stays blank: copying from a render texture changes none.
		public void ReadPixels(Rect source, int destX, int destY) { }

		// There is no GPU to upload to.
		public void Apply() { }

		// Takes the size from a PNG or JPEG header; false (size unchanged) for other data.
		public bool LoadImage(byte[] data)
		{
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				return true;
			}
			for (int i = 2; data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
			{
				// Start-of-frame markers C0..CF (except C4, C8, CC) hold height then width.
				byte m = data[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					height = BigEndian(data, i + 5, 2);
					width = BigEndian(data, i + 7, 2);
					return true;
				}
			}
			return false;
		}

		// A PNG of the (blank) RGBA pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				// Each row: filter type 0, then width RGBA pixels.
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++) z.Write(row);
			}
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(MemoryStream png, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteBigEndian(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			// CRC-32 over type and data.
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < chunk.Length - 4; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteBigEndian(chunk, chunk.Length - 4, (int)~crc);
			png.Write(chunk);
		}

		static void WriteBigEndian(byte[] d, int at, int v)
		{
			for (int i = 0; i < 4; i++) d[at + i] = (byte)(v >> (24 - 8 * i));
		}

		static int BigEndian(byte[] d, int at, int count)
		{
			int v = 0;
			for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
			return v;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public int renderQueue = 2000;

		public Material() { }

		// A copy with its own float values.
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			renderQueue = source.renderQueue;
			m_floats = new Dictionary<string, float>(source.m_floats);
		}

		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; m_floats.TryGetValue(propertyName, out v); return v; }
	}

	public class Renderer : Component
	{
		private Material m_material;

		public bool enabled = true;
		public Material sharedMaterial;

		// First use gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_material == null && sharedMaterial != null)
					m_material = sharedMaterial = new Material(sharedMaterial);
				return m_material;
			}
			set { m_material = sharedMaterial = value; }
		}

		// The world box round this object's mesh; a point at the transform without one.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (!filter || !filter.mesh) return new Bounds(transform.position, Vector3.zero);
				Bounds local = filter.mesh.bounds;
				Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;
		private bool m_isDynamic;

		public void MarkDynamic() { m_isDynamic = true; }

		// Smallest box round the vertices.
		public void RecalculateBounds()
		{
			bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in vertices)
				bounds.Encapsulate(v);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Camera : Behaviour
	{
		private static readonly List<Camera> m_cameras = new List<Camera>();
		private bool m_customProjection;
		private Matrix4x4 m_projection;

		public RenderTexture targetTexture;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public Camera() { m_cameras.Add(this); }

		// The first live, enabled camera tagged MainCamera.
		public static Camera main { get { return m_cameras.Find(c => c && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera"); } }

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		// Built from the view settings until one is set; ResetProjectionMatrix goes back to that.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_customProjection) return m_projection;
				float n = nearClipPlane, f = farClipPlane;
				Matrix4x4 m = new Matrix4x4();
				if (orthographic)
				{
					m.m00 = 1f / (orthographicSize * aspect); m.m11 = 1f / orthographicSize;
					m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1f;
				}
				else
				{
					float cot = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
					m.m00 = cot / aspect; m.m11 = cot;
					m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1f;
				}
				return m;
			}
			set { m_projection = value; m_customProjection = true; }
		}

		public void ResetProjectionMatrix() { m_customProjection = false; }

		// Nothing is drawn.
		public void Render() { }

		// 0..1 across the view, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Matrix4x4 m = projectionMatrix;
			// The view looks down -z, so the distance in front is -z in view space.
			float w = m.m32 * -p.z + m.m33;
			float x = (m.m00 * p.x + m.m02 * -p.z + m.m03) / w, y = (m.m11 * p.y + m.m12 * -p.z + m.m13) / w;
			return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 m = projectionMatrix;
			float w = m.m32 * -position.z + m.m33;
			float x = ((position.x * 2f - 1f) * w - m.m02 * -position.z - m.m03) / m.m00;
			float y = ((position.y * 2f - 1f) * w - m.m12 * -position.z - m.m13) / m.m11;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}

		// Screen pixels (z the distance) to world.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}
	}

	public static class GL
	{
		public static bool invertCulling;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f);
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
		public static float ambientIntensity = 1f;
	}

	public static class QualitySettings
	{
		public static int antiAliasing;
	}

	// Nothing is drawn: only the colour and matrix are kept.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
