// Stand-in for the Unity engine: renderers and materials keep their settings; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Texture : Object
	{
	}

	public abstract class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		bool own;

		public Material sharedMaterial
		{
			get { return shared ?? (shared = new Material()); }
			set { shared = value; own = false; }
		}

		// the renderer's own copy of its material, made when first asked for; the shared material is that copy from then on
		public Material material
		{
			get
			{
				if (!own)
				{
					shared = new Material { color = sharedMaterial.color };
					own = true;
				}
				return shared;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
}
