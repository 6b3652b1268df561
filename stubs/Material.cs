// Stand-in for UnityEngine.Material (engine): colour, main texture and its offset/scale, and named colours.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>"_Color" is color and "_MainTex" is the main texture; other names hold what was set.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		internal Material()
		{
			color = Color.white;
			mainTextureScale = new Vector2(1f, 1f);
		}

		/// <summary>A renderer's own copy of a material.</summary>
		internal Material(Material source)
		{
			name = source.name + " (Instance)";
			colors = new Dictionary<string, Color>(source.colors);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			mainTexture = source.mainTexture;
			mainTextureScale = source.mainTextureScale;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture { get; set; }

		public Vector2 mainTextureOffset
		{
			get
			{
				Vector2 offset;
				return offsets.TryGetValue("_MainTex", out offset) ? offset : Vector2.zero;
			}
			set { offsets["_MainTex"] = value; }
		}

		public Vector2 mainTextureScale { get; set; }

		/// <summary>A colour never set reads as (0, 0, 0, 0), as for a property the shader lacks.</summary>
		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}

		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || colors.ContainsKey(propertyName);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}
	}
}
