// Stand-in for Unity's Renderer, Material, Shader, Texture and Texture2D: material state and bounds, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = new Material[0];

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set
			{
				mats = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
				mats[0] = value;
			}
		}

		// As Unity: the first access gives this renderer its own copy (a renderer without material gets a new one).
		public Material material
		{
			get
			{
				if (mats.Length == 0) sharedMaterial = new Material(Shader.Find("Diffuse"));
				Own();
				return mats[0];
			}
		}

		public Material[] materials
		{
			get
			{
				Own();
				return (Material[])mats.Clone();
			}
		}

		// A unit cube at the transform's position, scaled by its own and its parents' scales (rotation ignored).
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.localScale;
				for (Transform p = transform.parent; p != null; p = p.parent) s = Vector3.Scale(s, p.localScale);
				return new Bounds(transform.position, s);
			}
		}

		// The array may be shared with the renderer this one was cloned from, so it is copied before a change.
		void Own()
		{
			for (int i = 0; i < mats.Length; i++)
			{
				if (mats[i] == null || mats[i].owner == this) continue;
				mats = (Material[])mats.Clone();
				mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)", owner = this };
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal Renderer owner;

		public Shader shader;

		// A new material has the common shader properties _Color (white) and _MainTex (none).
		public Material(Shader shader)
		{
			this.shader = shader;
			props["_Color"] = Color.white;
			props["_MainTex"] = null;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			props = new Dictionary<string, object>(source.props);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public Color GetColor(string propertyName) { return props.TryGetValue(propertyName, out object v) && v is Color c ? c : default(Color); }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public float GetFloat(string propertyName) { return props.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return props.TryGetValue(propertyName, out object v) ? v as Texture : null; }
	}

	// Every name is found: Find gives a shader object carrying that name.
	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
