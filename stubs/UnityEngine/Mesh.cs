// Stand-in for the Unity engine (not Unity's code): Mesh (vertex data and bounds; nothing is uploaded or drawn) and MeshFilter.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Bounds bounds;

		// The filter that made this copy through MeshFilter.mesh.
		internal MeshFilter HostOwner;

		public Mesh()
		{
		}

		// Like Unity, arrays are copied in and out; setting vertices updates the bounds.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				foreach (int index in t)
				{
					if (index < 0 || index >= m_Vertices.Length) throw new ArgumentException("Mesh.triangles: an index is out of the vertex range");
				}
				m_Triangles = (int[])t.Clone();
			}
		}

		public int vertexCount { get { return m_Vertices.Length; } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			bounds = b;
		}

		// Each vertex gets the normalized sum of the face normals around it.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// Like Unity: the first use gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
				{
					sharedMesh = new Mesh();
					sharedMesh.HostOwner = this;
				}
				else if (sharedMesh.HostOwner != this)
				{
					Mesh copy = new Mesh();
					copy.name = sharedMesh.name + " Instance";
					copy.vertices = sharedMesh.vertices;
					copy.normals = sharedMesh.normals;
					copy.uv = sharedMesh.uv;
					copy.colors = sharedMesh.colors;
					copy.triangles = sharedMesh.triangles;
					copy.bounds = sharedMesh.bounds;
					copy.HostOwner = this;
					sharedMesh = copy;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				if (value != null && value.HostOwner == null) value.HostOwner = this;
			}
		}
	}
}
