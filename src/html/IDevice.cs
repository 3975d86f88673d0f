using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace html
{
    /// <summary>
    /// Rich-text backend: measures content, creates draw elements and releases them.
    /// </summary>
    public interface IDevice
    {
        uint align
        {
            get;
        }
        HTVec2D metricSize
        {
            get;
        }

        HTVec2D contentSize
        {
            get;
            set;
        }
        /// <summary>
        /// 计算图元素大小
        /// </summary>
        HTVec2D CaculateSize(string name, ImagContent def);
        /// <summary>
        /// 计算文本大小
        /// </summary>
        HTVec2D CaculateSize(string text, TextContent def);
        /// <summary>
        /// 生成一个新块
        /// </summary>
        /// <param name="y">新块的起始时使用的行高度</param>
        Chunk NewChunk(float y, HTHoriAlign halign);
        /// <summary>
        /// 渲染输出
        /// </summary>
        /// <param name="content">image or text or any which derive from IContent</param>
        /// <param name="window">window size</param>
        /// <param name="pivot">rich pivot</param>
        /// <param name="wrapMode">Text wrap mode</param>
        void Render(HtmlContent content, HTVec2D window, HTVec2D pivot, TextWrapMode wrapMode);
        /// <summary>
        /// Each Draw returns an IDraw that Free takes back.
        /// </summary>
        IDraw Draw(HTVec2D pos, string text, TextContent def);
        IDraw Draw(HTVec2D pos, string text, ImagContent def);
        void Free(IDraw draw);
    }

    /// <summary>
    /// The layout device: Render lays the content out into lines (chunks) of text and image draws,
    /// text measured from its font's glyphs. metricSize is the room of a line (x, the window's
    /// width, set by Render) and the height of an empty line (y, the size of the text the device
    /// was made with). align packs as TextContent.align: its horizontal part aligns the first line
    /// unless text opens it, its vertical part puts the whole text at the window's top, middle or
    /// bottom.
    /// </summary>
    public class DeviceImpl : IDevice
    {
        private List<Chunk> m_chunks = new List<Chunk>();
        private HTVec2D m_metric;

        public DeviceImpl(TextContent def)
        {
            m_metric.y = CaculateSize(string.Empty, def).y;
        }

        public uint align { get; set; }
        public HTVec2D metricSize { get { return m_metric; } }
        /// <summary>
        /// The size the last Render took: its widest line and the height of all lines.
        /// </summary>
        public HTVec2D contentSize { get; set; }
        public List<Chunk> chunks { get { return m_chunks; } }

        public HTVec2D CaculateSize(string name, ImagContent def)
        {
            return new HTVec2D() { x = def.width > 0 ? def.width : m_metric.y, y = def.height > 0 ? def.height : m_metric.y };
        }

        /// <summary>
        /// As wide as the glyphs' advances, control characters left out as TextDrawImpl leaves
        /// them; as high as the font size.
        /// </summary>
        public HTVec2D CaculateSize(string text, TextContent def)
        {
            HTVec2D size = new HTVec2D() { y = def.size };
            Font font = FontManager.Inst().Find(def.face, null);
            if (!font || string.IsNullOrEmpty(text))
                return size;
            FontStyle style = (FontStyle)((int)def.style & 3);
            font.RequestCharactersInTexture(text, def.size, style);
            CharacterInfo info;
            for (int i = 0; i < text.Length; ++i)
            {
                if (text[i] < 32)
                    continue;
                font.GetCharacterInfo(text[i], out info, def.size, style);
                size.x += info.advance;
            }
            return size;
        }

        public Chunk NewChunk(float y, HTHoriAlign halign)
        {
            Chunk chunk = PoolObj<Chunk>.Alloc();
            chunk.Initialize(this, y, halign);
            m_chunks.Add(chunk);
            return chunk;
        }

        /// <summary>
        /// Frees the last layout, lays the contents out line by line, then moves each line into
        /// the window: lines go down from the window's top-left corner (from its pivot), each
        /// placed left, centred or right in the window's width by its alignment.
        /// </summary>
        public void Render(HtmlContent content, HTVec2D window, HTVec2D pivot, TextWrapMode wrapMode)
        {
            for (int i = 0; i < m_chunks.Count; ++i)
            {
                m_chunks[i].Dispose();
            }
            m_chunks.Clear();
            m_metric.x = window.x;
            Chunk chunk = NewChunk(m_metric.y, (HTHoriAlign)(align & (uint)AnchorMask.HMask));
            for (int i = 0; i < content.contents.Count; ++i)
            {
                chunk = content.contents[i].Draw(this, chunk, wrapMode);
            }

            HTVec2D size = new HTVec2D();
            for (int i = 0; i < m_chunks.Count; ++i)
            {
                size.x = System.Math.Max(size.x, m_chunks[i].x);
                size.y += m_chunks[i].height;
            }
            contentSize = size;

            float left = -pivot.x * window.x;
            float top = (1 - pivot.y) * window.y;
            switch ((HTVertAlign)((align & (uint)AnchorMask.VMask) >> 16))
            {
                case HTVertAlign.VCenter:
                    top -= (window.y - size.y) / 2;
                    break;
                case HTVertAlign.VBottom:
                    top -= window.y - size.y;
                    break;
            }
            for (int i = 0; i < m_chunks.Count; ++i)
            {
                float room = window.x - m_chunks[i].x;
                float shift = m_chunks[i].halign == HTHoriAlign.Center ? room / 2 : m_chunks[i].halign == HTHoriAlign.Right ? room : 0;
                m_chunks[i].Relay(left + shift, top);
                top -= m_chunks[i].height;
            }
        }

        public IDraw Draw(HTVec2D pos, string text, TextContent def)
        {
            TextDrawImpl draw = PoolObj<TextDrawImpl>.Alloc();
            draw.Draw(pos, text, def, this);
            return draw;
        }

        public IDraw Draw(HTVec2D pos, string name, ImagContent def)
        {
            if (def.raw)
            {
                RawImageDrawImpl raw = PoolObj<RawImageDrawImpl>.Alloc();
                raw.Draw(pos, name, def, this);
                return raw;
            }
            ImageDrawImpl draw = PoolObj<ImageDrawImpl>.Alloc();
            draw.Draw(pos, name, def, this);
            return draw;
        }

        public void Free(IDraw draw)
        {
            (draw as AutoRelease).Dispose();
        }
    }
}
