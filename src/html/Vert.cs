/*
 * Builds quads of Vert (position, colour and uv) for text runs and images. IDrawGeometry holds the
 * vertex list, the top-left pen position and the size. Subclasses add four vertices per quad
 * through Fill, Relay moves everything after layout, and UnInitialize clears the list for reuse.
 * TextDrawImpl makes one quad per glyph from a Unity Font, plus an underscore quad per glyph when
 * underline is set. The image classes make a single quad hung one metric line height below the
 * pen.
 */
using Util;
using UnityEngine;
using System.Collections.Generic;

namespace html {
	public struct Vert {
		public Vector3 position;
		public HTColor color;
		public Vector2 uv;
		public Vert(Vector3 pos, HTColor color, Vector2 uv) {
			position = pos;
			this.color = color;
			this.uv = uv;
		}
	}

	//绘图辅助
	public abstract class IDrawGeometry : AutoRelease {

		protected List<Vert> m_verts = new List<Vert>();
		protected HTVec2D m_position;
		protected HTVec2D m_size;

		public List<Vert> verts {
			get { return m_verts; }
		}

		public HTVec2D LeftTop() { return m_position; }

		public HTVec2D size { get { return m_size; } }

		public override void UnInitialize()
        {
			m_verts.Clear();
        }
		/// <summary>
		/// Adds the corners in the order top-left, bottom-left, bottom-right, top-right. When
		/// flipped is set, the uv axes are swapped for glyphs that Unity stores rotated in the font
		/// texture.
		/// </summary>
		protected void Fill(Vector3 bl, Vector3 tr, Vector2 uvbl, Vector2 uvtr, HTColor clr, bool flipped = false)
		{
			m_verts.Add(new Vert(new Vector3(bl.x, tr.y), clr, flipped ? new Vector2(uvtr.x, uvbl.y) : new Vector2(uvbl.x, uvtr.y)));
			m_verts.Add(new Vert(new Vector3(bl.x, bl.y), clr, flipped ? new Vector2(uvbl.x, uvbl.y) : new Vector2(uvbl.x, uvbl.y)));
			m_verts.Add(new Vert(new Vector3(tr.x, bl.y), clr, flipped ? new Vector2(uvbl.x, uvtr.y) : new Vector2(uvtr.x, uvbl.y)));
			m_verts.Add(new Vert(new Vector3(tr.x, tr.y), clr, flipped ? new Vector2(uvtr.x, uvtr.y) : new Vector2(uvtr.x, uvtr.y)));
		}

		/// <summary>
		/// This shifts every vertex by offset. The position is shifted by the same offset, so it
		/// stays the pen start.
		/// </summary>
		public void Relay(HTVec2D offset)
        {
			for (int i = 0; i < m_verts.Count; ++i) {
				var ver = m_verts[i];
				ver.position.x += offset.x;
				ver.position.y += offset.y;
				m_verts[i] = ver;
			}
			m_position.x += offset.x;
			m_position.y += offset.y;
		}

        public HTRect Box(IDevice dev) {
			return new HTRect(m_position.x, m_position.y, m_size.x, dev.metricSize.y);
		}
	}

    //字体绘制
    public class TextDrawImpl : IDrawGeometry, ITextDraw {
		/// <summary>
		/// Caches the underscore's minY for one face, size and style. FontRebuild uses it to place
		/// glyphs below the pen; -3 is used if the glyph is not available.
		/// </summary>
		private class FontDef {
			public string face;
			public int size;
			public FontStyle style;
			public int y;
			public void Request(Font font) {
				font.RequestCharactersInTexture("_", size, style);
				CharacterInfo info;
				if (font.GetCharacterInfo('_', out info, size, style)) {
					y = info.minY;
				}
				else y = -3;
			}
		}
		private static CharacterInfo m_temp;
		/// <summary>
		/// Static, so all text draws share the cache, and entries are never removed.
		/// </summary>
		private static List<FontDef> m_baselines = new List<FontDef>();

		private string m_text;

		private TextContent m_def;

		private bool m_disableFontRebuild;

		public string link { get { return m_def.link; } }

		public void FontRebuild(IDevice dev)
		{
			// Returns at once if FontRebuild is reached again while it is still running.
			if (m_disableFontRebuild) {
				return;
			}
			m_disableFontRebuild = true;
			Font font = FontManager.Inst().Find(m_def.face, null);
			// Without a font, the previous vertices are kept untouched.
			if (!font) {
				m_disableFontRebuild = false;
				return;
			}
			m_verts.Clear();
			// Only the low two bits of the style are cast to Unity's FontStyle, so the other style
			// flags do not affect which glyphs are looked up.
			FontStyle style = (FontStyle)((int)m_def.style & 3);
			FontDef fontdef = m_baselines.Find(it =>
			{
				return it.face == m_def.face && it.size == m_def.size && it.style == style;
			});
			if (fontdef == null) {
				m_baselines.Add(fontdef = new FontDef() { face = m_def.face, size = m_def.size, style = style });
				fontdef.Request(font);
			}
			font.RequestCharactersInTexture(m_def.text, m_def.size, style);
			HTVec2D tmp = m_position;
			bool bRequest = false;
			// The pen marks the top of the line, but glyph metrics are measured from the baseline.
			// For size 20 with a cached y of -3, baseLineY is -20 - (-3) = -17.
			float baseLineY = -m_def.size - fontdef.y;
			for (int i = 0; i < m_text.Length; ++i) {
				char ch = m_text[i];
				// Control characters add no quad and do not move the pen.
				if (ch < 32) {
					continue;
				}

				var hasChar = font.GetCharacterInfo(ch, out m_temp, m_def.size, style);
				var l_b = new Vector3(tmp.x + m_temp.minX, tmp.y + m_temp.minY + baseLineY);
				var r_t = new Vector3(tmp.x + m_temp.maxX, tmp.y + m_temp.maxY + baseLineY);
				// A missing glyph still adds a zero-size quad, so the vertex list keeps exactly
				// four vertices per drawn quad.
				Fill(hasChar, m_def, l_b, r_t);
				var space = m_temp.advance;
				if (m_def.Mask(HTFontStyle.Underline))
				{
					if (!bRequest)
					{
						font.RequestCharactersInTexture("_", m_def.size, style);
					}
					// The underline quad uses the character's horizontal extent with the
					// underscore's vertical extent.
					hasChar = font.GetCharacterInfo('_', out m_temp, m_def.size, style);
					l_b.y = tmp.y + m_temp.minY + baseLineY;
					r_t.y = tmp.y + m_temp.maxY + baseLineY;
					Fill(hasChar, m_def, l_b, r_t);
				}
				tmp.x += space;
			}
			m_disableFontRebuild = false;
		}

		/// <summary>
		/// Sets the pen, size, text and style before FontRebuild, which reads all of them.
		/// </summary>
		public void Draw(HTVec2D pos, string txt, TextContent def, IDevice dev) {
			m_position = pos;
			m_size = dev.CaculateSize(txt, def);
			m_text = txt;
			m_def = def;
			FontRebuild(dev);
		}

		private void Fill(bool hasChar, TextContent def, Vector3 bl, Vector3 tr)
		{
			if (hasChar)
			{
				Fill(bl, tr, m_temp.uvBottomLeft, m_temp.uvTopRight, def.color, m_temp.flipped);
			}
			else Fill(Vector3.zero, Vector3.zero, Vector2.zero, Vector2.zero, def.color, m_temp.flipped);
		}
	}

	//这个类用于图文混杂时的图片加载, 是最常见的一种处理方式
    public class ImageDrawImpl : IDrawGeometry, IImageDraw {
		private string m_name;
		private ImagContent m_def;

		public string link { get { return m_def.link; } }

		public void Draw(HTVec2D pos, string name, ImagContent def, IDevice dev) {
			m_def = def;
			m_position = pos;
			m_size = dev.CaculateSize(name, def);
			var spr = SpritesManager.Inst().Find(name);
			// A sprite that cannot be found gives all-zero uvs; the quad is still added.
			var uv = spr != null ? UnityEngine.Sprites.DataUtility.GetOuterUV(spr) : Vector4.zero;
			var uvbl = new Vector2(uv.x, uv.y);
			var uvtr = new Vector2(uv.z, uv.w);
			// The quad's bottom sits one metric line below the pen, and its top is its own height
			// above that bottom.
			float height = -dev.metricSize.y;
			var l_b = new Vector3(m_position.x, m_position.y + height);
			var r_t = new Vector3(m_position.x + m_size.x, m_position.y + m_size.y + height);
			Fill(l_b, r_t, uvbl, uvtr, HTColor.white, false);
        }
    }

	//这个类是用于单个图片加载
	public class RawImageDrawImpl : IDrawGeometry, IImageDraw {
		private string m_name;
		private ImagContent m_def;

		public string link { get { return m_def.link; } }

		/// <summary>
		/// Same placement as ImageDrawImpl, but it samples the whole texture with uvs from 0 to 1
		/// instead of a sprite's rectangle.
		/// </summary>
		public void Draw(HTVec2D pos, string name, ImagContent def, IDevice dev) {
			m_def = def;
			m_position = pos;
			m_size = dev.CaculateSize(name, def);
            Singleton<BundleManager>.Instance.LoadSync<Texture>(GamePath.asset.ui.atlas, name + EX.PNG);
			var uvbl = new Vector2(0f, 0f);
			var uvtr = new Vector2(1, 1);
			float height = -dev.metricSize.y;
			var l_b = new Vector3(m_position.x, m_position.y + height);
			var r_t = new Vector3(m_position.x + m_size.x, m_position.y + m_size.y + height);
			Fill(l_b, r_t, uvbl, uvtr, HTColor.white, false);
		}
	}
}
