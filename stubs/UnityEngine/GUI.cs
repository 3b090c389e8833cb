// Stand-in for the Unity engine's immediate-mode GUI (not Unity itself): nothing is rendered; each frame's draws are recorded
// (Engine.Drawn) and a tap fed by the host makes the button drawn under it return true. Also textures, materials and fonts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		internal bool m_font;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			name = string.Empty;
		}

		// the host's placeholder art: a named texture
		public Texture2D(string name, int width, int height) : this(width, height) { this.name = name; }

		/// <summary>
		/// Does nothing, so no pixel is stored; in Unity SetPixel writes the colour into the
		/// texture's pixel data.
		/// </summary>
		public void SetPixel(int x, int y, Color color)
		{
		}

		/// <summary>
		/// Does nothing here; in Unity Apply uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply()
		{
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never gives null: any name yields a new shader with that name, whereas Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		/// <summary>
		/// The shader argument is ignored here; a Unity material takes its shader from it.
		/// </summary>
		public Material(Shader shader) { }
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// every printable character has a 20 x 28 glyph; its uv.x is the character code, so the GUI can read the text back
	public class Font : Object
	{
		public const float GLYPH_WIDTH = 20, GLYPH_HEIGHT = 28;
		public Material material;

		public Font(string name)
		{
			this.name = name;
			Texture2D texture = new Texture2D(name, 512, 512);
			texture.m_font = true;
			material = new Material((Shader)null);
			material.mainTexture = texture;
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			if (ch < 32 || char.IsControl(ch))
				return false;
			info.index = ch;
			info.width = GLYPH_WIDTH;
			info.vert = new Rect(0, 0, GLYPH_WIDTH, -GLYPH_HEIGHT);
			info.uv = new Rect(ch, 0, 1, 1);
			return true;
		}
	}

	public class GUISkin : Object
	{
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivot)
		{
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public static class GUI
	{
		internal static List<Drawn> s_drawn = new List<Drawn>();
		internal static Vector2? s_tap;
		internal static string s_typed;
		private static readonly GUISkin s_defaultSkin = new GUISkin();
		private static readonly Stack<Vector2> s_offsets = new Stack<Vector2>();
		private static readonly Stack<Rect> s_clips = new Stack<Rect>();

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static GUISkin skin = s_defaultSkin;

		internal static void Clear()
		{
			s_drawn = new List<Drawn>();
			BeginBehaviour();
		}

		// each OnGUI starts from a fresh GUI state
		internal static void BeginBehaviour()
		{
			matrix = Matrix4x4.identity;
			color = Color.white;
			skin = s_defaultSkin;
			s_offsets.Clear();
			s_clips.Clear();
		}

		// a rect in screen pixels: scroll views' offsets, then the matrix
		private static Rect Map(Rect r)
		{
			Vector2 o = s_offsets.Count > 0 ? s_offsets.Peek() : Vector2.zero;
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = matrix.MultiplyPoint3x4(new Vector3(r.x + o.x + (i % 2) * r.width, r.y + o.y + (i / 2) * r.height, 0));
				x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
			}
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		private static bool Visible(Rect r)
		{
			if (s_clips.Count == 0)
				return true;
			Rect c = s_clips.Peek();
			return r.x < c.xMax && r.xMax > c.x && r.y < c.yMax && r.yMax > c.y;
		}

		private static Drawn Record(string kind, string text, Rect r)
		{
			Drawn d = new Drawn();
			d.Kind = kind;
			d.Text = text ?? string.Empty;
			d.Rect = r;
			s_drawn.Add(d);
			return d;
		}

		private static bool DoButton(Rect position, string label)
		{
			Rect r = Map(position);
			if (!Visible(r))
				return false;
			Record("button", label, r);
			if (s_tap == null || !r.Contains(s_tap.Value) || (s_clips.Count > 0 && !s_clips.Peek().Contains(s_tap.Value)))
				return false;
			s_tap = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return DoButton(position, text); }

		public static void DrawTexture(Rect position, Texture image)
		{
			if (image == null)
				return;
			Rect r = Map(position);
			if (Visible(r))
				Record("picture", image.name, r);
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
			Texture2D t = image as Texture2D;
			if (t == null || !t.m_font)
			{
				DrawTexture(position, image);
				return;
			}
			Rect r = Map(position);
			if (!Visible(r))
				return;
			string ch = ((char)Mathf.RoundToInt(texCoords.x)).ToString();
			Drawn last = s_drawn.Count > 0 ? s_drawn[s_drawn.Count - 1] : null;
			float gap = last != null ? r.x - last.Rect.xMax : 0;
			if (last != null && last.m_glyphs && Math.Abs(last.Rect.y - r.y) < 0.5f && Math.Abs(last.Rect.height - r.height) < 0.5f && gap > -0.5f && gap <= 3.5f * r.width)
			{
				last.Text += new string(' ', Math.Max(0, Mathf.RoundToInt(gap / r.width))) + ch;
				last.Rect.width = r.xMax - last.Rect.x;
			}
			else
				Record("text", ch, r).m_glyphs = true;
		}

		/// <summary>
		/// The scroll position comes back unchanged and no scrollbars exist, so the view moves only
		/// when the caller changes the position; in Unity the returned position follows the user's
		/// dragging or scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Rect clip = Map(position);
			if (s_clips.Count > 0)
			{
				Rect c = s_clips.Peek();
				float x0 = Math.Max(c.x, clip.x), y0 = Math.Max(c.y, clip.y);
				clip = new Rect(x0, y0, Math.Max(0, Math.Min(c.xMax, clip.xMax) - x0), Math.Max(0, Math.Min(c.yMax, clip.yMax) - y0));
			}
			Vector2 o = s_offsets.Count > 0 ? s_offsets.Peek() : Vector2.zero;
			s_offsets.Push(o + new Vector2(position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y));
			s_clips.Push(clip);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			if (s_offsets.Count > 0)
			{
				s_offsets.Pop();
				s_clips.Pop();
			}
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			if (s_typed != null)
			{
				text = s_typed.Length > maxLength ? s_typed.Substring(0, maxLength) : s_typed;
				s_typed = null;
			}
			Record("field", text, Map(position));
			return text;
		}
	}
}
