using System.Collections.Generic;
using UnityEngine;
using Util;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace html
{
    public interface IContent
    {
        Chunk Draw(IDevice dev, Chunk chunk, TextWrapMode wrapMode);
    }

    public interface ICustomData
    {
        void OnHRefClick(string linkRef);
        void Regular(HtmlContent content);
    }

    /// <summary>
    /// What Parser.Load gives: the pieces in reading order and the atlas an atlas tag named.
    /// </summary>
    public class HtmlContent
    {
        public List<IContent> contents = new List<IContent>();
        public string atlas;
    }

    /// <summary>
    /// A run of text in one style. Defaults: white, size 20 (the width of an inline rich-text
    /// image), the default font (face null), no style, effect, link or alignment.
    /// </summary>
    public class TextContent : AutoRelease, IContent
    {
        public string text;
        public HTColor color = HTColor.white;
        public HTTextEffect effect;
        public HTColor effectColor;
        public HTFontStyle style;
        public string link;
        public string face;
        public int size = 20;
        /// <summary>
        /// HTHoriAlign in the low 16 bits, HTVertAlign in the high 16 (AnchorMask.HMask and VMask
        /// split them). 0 is Left and VCenter.
        /// </summary>
        public uint align;

        public bool Mask(HTFontStyle flag)
        {
            return (style & flag) != 0;
        }

        /// <summary>
        /// A pooled copy; Dispose gives it back.
        /// </summary>
        public TextContent Clone()
        {
            TextContent con = PoolObj<TextContent>.Alloc();
            con.text = text;
            con.color = color;
            con.effect = effect;
            con.effectColor = effectColor;
            con.style = style;
            con.link = link;
            con.face = face;
            con.size = size;
            con.align = align;
            return con;
        }

        public TextContent Clone(string text)
        {
            TextContent con = Clone();
            con.text = text;
            return con;
        }

        public override void UnInitialize()
        {
            text = null;
            color = HTColor.white;
            effect = HTTextEffect.None;
            effectColor = new HTColor();
            style = HTFontStyle.Normal;
            link = null;
            face = null;
            size = 20;
            align = 0;
        }

        /// <summary>
        /// The text goes on the line from its pen. With MultiLine, what does not fit the line's
        /// room (the device's metricSize.x) goes on new lines, cut at the last space that fits,
        /// or between characters when none does; a line with nothing on it takes at least one
        /// character. With Truncate, what does not fit is dropped and the line counts as full.
        /// Text that opens a line gives the line its horizontal alignment.
        /// </summary>
        public Chunk Draw(IDevice dev, Chunk chunk, TextWrapMode wrapMode)
        {
            HTHoriAlign halign = (HTHoriAlign)(align & (uint)AnchorMask.HMask);
            HTVertAlign valign = (HTVertAlign)((align & (uint)AnchorMask.VMask) >> 16);
            if (chunk.draws.Count == 0)
            {
                chunk.halign = halign;
            }
            string rest = text;
            while (!string.IsNullOrEmpty(rest))
            {
                int n = rest.Length;
                int next = n;
                if (wrapMode != TextWrapMode.Overflow)
                {
                    float room = dev.metricSize.x - chunk.x;
                    float w = 0;
                    for (n = 0; n < rest.Length; ++n)
                    {
                        w += dev.CaculateSize(rest.Substring(n, 1), this).x;
                        if (w > room)
                            break;
                    }
                    next = n;
                    int space = wrapMode == TextWrapMode.MultiLine && n < rest.Length ? rest.LastIndexOf(' ', n) : -1;
                    if (space > 0 || space == 0 && chunk.draws.Count > 0)
                    {
                        // The space itself goes on neither line.
                        n = space;
                        next = space + 1;
                    }
                    else if (n == 0 && chunk.draws.Count == 0)
                    {
                        n = next = 1;
                    }
                }
                if (n > 0)
                {
                    chunk.Add(dev.Draw(new HTVec2D() { x = chunk.x }, rest.Substring(0, n), this), valign);
                }
                if (next >= rest.Length)
                    break;
                if (wrapMode == TextWrapMode.Truncate)
                {
                    chunk.x = dev.metricSize.x;
                    break;
                }
                chunk = dev.NewChunk(dev.metricSize.y, halign);
                rest = rest.Substring(next);
            }
            return chunk;
        }
    }

    /// <summary>
    /// An image by sprite name, or a texture when raw. A width or height of 0 takes the line
    /// height (the device's metricSize.y).
    /// </summary>
    public class ImagContent : AutoRelease, IContent
    {
        public string name;
        public string link;
        public bool raw;
        public int width;
        public int height;
        public int fps;
        public int idx;

        public override void UnInitialize()
        {
            name = null;
            link = null;
            raw = false;
            width = height = fps = idx = 0;
        }

        /// <summary>
        /// An image that does not fit the room left goes on a new line (MultiLine) or is dropped
        /// (Truncate), unless the line is empty. It is centred on the line, as text with no VALIGN.
        /// </summary>
        public Chunk Draw(IDevice dev, Chunk chunk, TextWrapMode wrapMode)
        {
            HTVec2D size = dev.CaculateSize(name, this);
            if (wrapMode != TextWrapMode.Overflow && chunk.draws.Count > 0 && chunk.x + size.x > dev.metricSize.x)
            {
                if (wrapMode == TextWrapMode.Truncate)
                    return chunk;
                chunk = dev.NewChunk(dev.metricSize.y, chunk.halign);
            }
            // Image draws put the bottom one line height below pos; this puts the top at y 0, as
            // text draws do.
            chunk.Add(dev.Draw(new HTVec2D() { x = chunk.x, y = dev.metricSize.y - size.y }, name, this), HTVertAlign.VCenter);
            return chunk;
        }
    }

    /// <summary>
    /// Starts a new line, aligned as the one before.
    /// </summary>
    public class NewlineContent : AutoRelease, IContent
    {
        public override void UnInitialize()
        {
        }

        public Chunk Draw(IDevice dev, Chunk chunk, TextWrapMode wrapMode)
        {
            return dev.NewChunk(dev.metricSize.y, chunk.halign);
        }
    }

    /// <summary>
    /// One line. Pieces are drawn with their tops at y 0 from the pen x, which each piece moves on
    /// by its width; the line is as high as y or its highest piece. Relay then moves the pieces
    /// to the line's place. Disposing the line frees its draws on its device.
    /// </summary>
    public class Chunk : AutoRelease
    {
        private IDevice m_dev;
        private List<IDraw> m_draws = new List<IDraw>();
        private List<HTVertAlign> m_valigns = new List<HTVertAlign>();

        public float x;
        public float height;
        public HTHoriAlign halign;

        public List<IDraw> draws { get { return m_draws; } }

        public void Initialize(IDevice dev, float y, HTHoriAlign halign)
        {
            m_dev = dev;
            height = y;
            this.halign = halign;
            x = 0;
        }

        public void Add(IDraw draw, HTVertAlign valign)
        {
            m_draws.Add(draw);
            m_valigns.Add(valign);
            x += draw.size.x;
            height = System.Math.Max(height, draw.size.y);
        }

        /// <summary>
        /// Moves the pieces onto the line whose left edge is left and top edge is top, each at the
        /// line's top, middle or bottom by its vertical alignment.
        /// </summary>
        public void Relay(float left, float top)
        {
            for (int i = 0; i < m_draws.Count; ++i)
            {
                float room = height - m_draws[i].size.y;
                float down = m_valigns[i] == HTVertAlign.VTop ? 0 : m_valigns[i] == HTVertAlign.VBottom ? room : room / 2;
                m_draws[i].Relay(new HTVec2D() { x = left, y = top - down });
            }
        }

        public override void UnInitialize()
        {
            for (int i = 0; i < m_draws.Count; ++i)
            {
                m_dev.Free(m_draws[i]);
            }
            m_draws.Clear();
            m_valigns.Clear();
            m_dev = null;
        }
    }
}
