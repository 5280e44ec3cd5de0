// Stand-in for the game engine's rendering types (UnityEngine), only as far as scripts read them:
// Renderer (enabled, bounds, isVisible, material copies), SpriteRenderer, MeshRenderer, TextMesh, Font,
// Material, Shader, Texture, Texture2D, Sprite. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Behaviour
	{
		[SerializeField]
		private Material m_Material;
		[SerializeField]
		internal bool hasHostSize;
		[SerializeField]
		internal Vector2 hostSize;
		[NonSerialized]
		private bool ownMaterial;

		// The first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if(!ownMaterial)
				{
					m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
					ownMaterial = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				ownMaterial = false;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set
			{
				m_Material = value;
				ownMaterial = false;
			}
		}

		// The size before scale: the sprite's, the text's, or the one the host gave.
		internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
		{
			TextMesh text = GetComponent<TextMesh>();
			if(text != null)
			{
				return text.LocalBox(out center, out size);
			}
			center = Vector3.zero;
			size = hasHostSize ? (Vector3)hostSize : Vector3.zero;
			return hasHostSize;
		}

		// World axis-aligned box around the local box, after position, rotation and scale.
		public Bounds bounds
		{
			get
			{
				Vector3 c, s;
				LocalBox(out c, out s);
				Transform t = transform;
				Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for(int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3(c.x + ((i & 1) == 0 ? -0.5f : 0.5f) * s.x, c.y + ((i & 2) == 0 ? -0.5f : 0.5f) * s.y, c.z + ((i & 4) == 0 ? -0.5f : 0.5f) * s.z);
					Vector3 w = t.TransformPoint(corner);
					lo = new Vector3(Math.Min(lo.x, w.x), Math.Min(lo.y, w.y), Math.Min(lo.z, w.z));
					hi = new Vector3(Math.Max(hi.x, w.x), Math.Max(hi.y, w.y), Math.Max(hi.z, w.z));
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}

		// Enabled, on an active object, and its bounds overlap what an active camera sees.
		public bool isVisible
		{
			get
			{
				if(!enabled || !gameObject.activeInHierarchy)
				{
					return false;
				}
				Bounds b = bounds;
				foreach(Object o in Runtime.FindActive(typeof(Camera)))
				{
					Camera cam = (Camera)o;
					if(cam.enabled && cam.ViewBounds().Intersects(b))
					{
						return true;
					}
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;

		internal override bool LocalBox(out Vector3 center, out Vector3 size)
		{
			if(sprite != null)
			{
				center = sprite.bounds.center;
				size = sprite.bounds.size;
				return true;
			}
			return base.LocalBox(out center, out size);
		}
	}

	public class Sprite : Object
	{
		internal Bounds m_Bounds;

		public Bounds bounds { get { return m_Bounds; } }
	}

	public class Shader : Object
	{
		private static Dictionary<string, Shader> known = new Dictionary<string, Shader>();

		// Every name is found; the same name gives the same shader.
		public static Shader Find(string name)
		{
			Shader s;
			if(!known.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				known[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "Default-Material" : shader.name;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public float GetFloat(string propertyName)
		{
			float v;
			return floats.TryGetValue(propertyName, out v) ? v : 0f;
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			textures[propertyName] = value;
		}
	}

	public class Texture : Object
	{
	}

	// No pixels are kept.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public class Font : Object
	{
		private Material fontMaterial;

		public Material material
		{
			get
			{
				if(fontMaterial == null)
				{
					fontMaterial = new Material(Shader.Find("GUI/Text Shader"));
					fontMaterial.name = "Font Material";
				}
				return fontMaterial;
			}
		}
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum TextAlignment
	{
		Left = 0
	}

	public enum FontStyle
	{
		Normal = 0
	}

	// Text is measured, not drawn: one em is characterSize * (fontSize, or 16 when 0) / 10 world units;
	// every character (space included) advances half an em, but spaces draw nothing, so those ending a
	// line do not widen it; every line is lineSpacing ems high.
	// A trailing newline starts one more (empty) line.
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle = FontStyle.Normal;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Color color = Color.white;
		public float offsetZ;
		public bool richText = true;
		public float tabSize = 4f;

		internal const float DefaultFontSize = 16f;

		internal bool LocalBox(out Vector3 center, out Vector3 size)
		{
			string t = text ?? string.Empty;
			if(t.Length == 0)
			{
				center = Vector3.zero;
				size = Vector3.zero;
				return true;
			}
			float em = Math.Abs(characterSize) * (fontSize > 0 ? fontSize : DefaultFontSize) / 10f;
			string[] lines = t.Split('\n');
			int longest = 0;
			foreach(string line in lines)
			{
				longest = Math.Max(longest, line.TrimEnd(' ').Length);
			}
			float w = longest * em * 0.5f;
			float h = lines.Length * em * lineSpacing;
			int a = (int)anchor;
			float cx = w * (0.5f - (a % 3) * 0.5f);
			float cy = h * ((a / 3) * 0.5f - 0.5f);
			float mirror = characterSize < 0f ? -1f : 1f;
			center = new Vector3(cx * mirror, cy * mirror, 0f);
			size = new Vector3(w, h, 0f);
			return true;
		}
	}
}
