// Stand-in for Unity's rendering types (Renderer, MeshRenderer, Material, Shader, Mesh, MeshFilter, LayerMask,
// QualitySettings, Caching); they hold values only, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object { }

	public class Material : Object
	{
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Color color = Color.white;

		public Material(Shader shader) { name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			color = source.color;
			offsets = new Dictionary<string, Vector2>(source.offsets);
			name = source.name;
		}

		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
	}

	/// <summary>material gives this renderer's own copy of sharedMaterial (made on first use, like Unity);
	/// both create a plain material when none is set.</summary>
	public class Renderer : Component
	{
		[SerializeField] Material m_Material;
		[NonSerialized] bool instanced;
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Material ?? (m_Material = new Material((Shader)null)); }
			set { m_Material = value; instanced = false; }
		}

		public Material material
		{
			get
			{
				if (!instanced) { m_Material = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; instanced = true; }
				return m_Material;
			}
			set { m_Material = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		int[] m_Triangles = new int[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_Triangles = new int[0];
		}

		public void RecalculateBounds() { }

		/// <summary>Face normals of the triangles, summed per vertex and normalised.</summary>
		public void RecalculateNormals()
		{
			var n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				var f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		internal Mesh Copy()
		{
			return new Mesh { name = name + " Instance", m_Vertices = m_Vertices, m_Normals = m_Normals, m_UV = m_UV, m_Triangles = m_Triangles };
		}
	}

	/// <summary>mesh gives this filter's own copy of sharedMesh (an empty mesh when none is set).</summary>
	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[NonSerialized] bool instanced;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; instanced = false; } }

		public Mesh mesh
		{
			get
			{
				if (!instanced) { m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh(); instanced = true; }
				return m_Mesh;
			}
		}
	}

	/// <summary>No project settings exist: the built-in layers are known and any other name gets the next
	/// free user layer (8..31) the first time it is asked for.</summary>
	public struct LayerMask
	{
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (layers)
			{
				int i = layers.IndexOf(layerName);
				if (i >= 0) return i;
				if (layers.Count == 32) return -1;
				layers.Add(layerName);
				return layers.Count - 1;
			}
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}
}
