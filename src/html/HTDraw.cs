using UnityEngine;

namespace html
{
    public interface IBoxer
    {
        /// <summary>
        /// Takes the device, so the box can depend on device metrics.
        /// </summary>
        HTRect Box(IDevice dev);
    }

    /// <summary>
    /// 绘制接口
    /// </summary>
    public interface IDraw : IBoxer
    {
        /// <summary>
        /// 返回绘制的大小
        /// </summary>
        HTVec2D size
        {
            get;
        }

        /// <summary>
        /// 使坐标偏移
        /// </summary>
        /// <param name="offset"></param>
        void Relay(HTVec2D offset);
        /// <summary>
        /// 超链接
        /// </summary>
        string link
        {
            get;
        }
    }
    /// <summary>
    /// 图片绘制接口
    /// </summary>
    public interface IImageDraw : IDraw, IBoxer
    {
        /// <summary>
        /// IImageDraw and ITextDraw list IBoxer again though IDraw already extends it; this adds
        /// nothing.
        /// </summary>
        void Draw(HTVec2D pos, string name, ImagContent def, IDevice dev);
    }

    /// <summary>
    /// 文本绘制接口
    /// </summary>
    public interface ITextDraw : IDraw, IBoxer
    {
        void Draw(HTVec2D pos, string text, TextContent def, IDevice dev);
    }
}
