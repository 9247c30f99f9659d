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
		Material material;

		public Material sharedMaterial
		{
			get { return material ?? (material = new Material()); }
			set { material = value; }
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
