// Stand-in for the Unity engine (not Unity's code): Renderer and its kinds. They hold their materials and settings and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials;

		public bool castShadows = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Blank art: a renderer starts with one plain material of its own.
		Material[] Slots
		{
			get
			{
				if (m_Materials == null) m_Materials = new Material[] { new Material() };
				return m_Materials;
			}
		}

		public Material sharedMaterial
		{
			get { Material[] slots = Slots; return slots.Length > 0 ? slots[0] : null; }
			set { SetSlot0(value); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Slots.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// Like Unity: the first use makes this renderer its own copy ("<name> (Instance)") of the shared material.
		public Material material
		{
			get
			{
				Material[] slots = Slots;
				if (slots.Length == 0 || slots[0] == null) return null;
				Material own = Own(slots[0]);
				if (own != slots[0]) SetSlot0(own);
				return own;
			}
			set
			{
				SetSlot0(value);
				if (value != null && value.HostOwner == null) value.HostOwner = this;
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] slots = (Material[])Slots.Clone();
				for (int i = 0; i < slots.Length; i++)
				{
					if (slots[i] != null) slots[i] = Own(slots[i]);
				}
				m_Materials = slots;
				return (Material[])slots.Clone();
			}
			set
			{
				sharedMaterials = value;
				foreach (Material m in m_Materials)
				{
					if (m != null && m.HostOwner == null) m.HostOwner = this;
				}
			}
		}

		Material Own(Material m)
		{
			if (m.HostOwner == this) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.HostOwner = this;
			return copy;
		}

		// Copy on write, so a copied renderer never changes the array of its source.
		void SetSlot0(Material value)
		{
			Material[] slots = (Material[])Slots.Clone();
			if (slots.Length == 0) slots = new Material[1];
			slots[0] = value;
			m_Materials = slots;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
	}
}
