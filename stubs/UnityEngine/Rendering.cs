// Stand-in of the Unity engine: rendering components and assets. Nothing is drawn: each is a plain
// holder of the values set on it. Renderer.material makes the renderer's own copy of its shared
// material on first use, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Renderers, meshes and materials are plain data: a Material keeps its colours, texture
	/// scales, offsets and vectors in dictionaries keyed by property name, and the copy made for
	/// Renderer.material duplicates them.
	/// </summary>
	public class Renderer : Component
	{
		Material shared;
		bool ownsMaterial;
		Material[] sharedList;

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; ownsMaterial = false; }
		}

		public Material material
		{
			get
			{
				if (!ownsMaterial && shared != null)
				{
					shared = new Material(shared);
					ownsMaterial = true;
				}
				return shared;
			}
			set { shared = value; ownsMaterial = true; }
		}

		public Material[] materials
		{
			// A list set here is handed back as set and kept apart from material and
			// sharedMaterial, unlike Unity, where materials returns per-renderer copies of the
			// shared materials.
			get { return sharedList ?? (shared == null ? new Material[0] : new Material[] { material }); }
			set { sharedList = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
		public Material[] sharedMaterials = new Material[0];
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f, endWidth = 1f;
	}

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> positions = new List<Vector3>();
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;

		public void SetVertexCount(int count)
		{
			while (positions.Count < count)
				positions.Add(Vector3.zero);
			if (positions.Count > count)
				positions.RemoveRange(count, positions.Count - count);
		}

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public sealed class Mesh : Object
	{
		readonly List<int[]> triangles = new List<int[]>();

		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;

		public int subMeshCount
		{
			get { return System.Math.Max(triangles.Count, 1); }
			set
			{
				while (triangles.Count < value)
					triangles.Add(new int[0]);
			}
		}

		public void SetTriangles(int[] indices, int submesh)
		{
			subMeshCount = submesh + 1;
			triangles[submesh] = indices;
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles.Clear();
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			// Only the size is set and the centre stays as it was, whereas Unity also moves the
			// bounds centre to the middle of the vertices.
			bounds.size = max - min;
		}

		public void RecalculateNormals() { }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Unity returns null for a shader name it does not know; this stub makes and caches a new
		/// Shader for any name, so it never returns null.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
			scales = new Dictionary<string, Vector2>(source.scales);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public Vector2 mainTextureScale
		{
			get { Vector2 v; return scales.TryGetValue("_MainTex", out v) ? v : new Vector2(1f, 1f); }
			set { SetTextureScale("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { Vector2 v; return offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; }
			set { SetTextureOffset("_MainTex", value); }
		}

		public void SetFloat(string propertyName, float value) { vectors[propertyName] = new Vector4(value, 0f, 0f, 0f); }

		public void SetVector(string propertyName, Vector4 vector) { vectors[propertyName] = vector; }

		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
	}

	public class Texture : Object
	{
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
	}

	public sealed class TextAsset : Object
	{
		public string text = "";
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }

		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
