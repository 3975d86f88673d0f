using UnityEngine;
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
}
