using UnityEngine;
using UnityEngine.UI;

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
}
