/*
 * Contracts for the html text code: a Build with a rebuilding flag, turning a regex match and the
 * current TextContent into a string, and a sprite render fed a texture, a material and vertex
 * lists.
 */
namespace html
{
    public interface IFontRebuild
    {
        void Build(bool rebuilding);
    }

    public interface IRichRegex
    {
        string Parse(System.Text.RegularExpressions.Match match, TextContent old);
    }

    public interface ITextSpriteRender
    {
        UnityEngine.Texture mainTexture
        {
            get;
        }
        void Initialize(UnityEngine.Texture tex, UnityEngine.Material material);
        void AddVert(System.Collections.Generic.List<Vert> vs);
    }
}
