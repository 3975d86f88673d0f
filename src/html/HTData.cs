using UnityEngine;

namespace html
{
#pragma warning disable 1591
	/// <summary>
	/// Flags combine, e.g. Bold|Underline = 5. Normal is 0, so test bits rather than equality.
	/// </summary>
	[System.Flags]
	public enum HTFontStyle {
		Normal = (0),
		Bold = (1 << 0),
		Italic = (1 << 1),
		Underline = (1 << 2),
		Strike = (1 << 3),
	}
#pragma warning restore 1591
	
	public enum HTTextEffect {
		None,
		Shadow,
		Outline,
	}

	/// <summary>
	/// Overflow is 0, the default wrap mode.
	/// </summary>
	public enum TextWrapMode
	{
        Overflow,
        Truncate,
        MultiLine,
	}

    public enum HTHoriAlign {
        Left,
        Center,
        Right,
        Justify,
    }

    public enum HTVertAlign
    {
        VCenter,
        VTop,
        VBottom,
    }

    /// <summary>
    /// A colour of four bytes. Parse takes "#RRGGBB" or "#RRGGBBAA" (the '#' may be left out); six
    /// digits give an opaque colour.
    /// </summary>
    public struct HTColor
    {
        public byte r, g, b, a;

        public static readonly HTColor white = new HTColor() { r = 255, g = 255, b = 255, a = 255 };

        public static HTColor Parse(string text)
        {
            string hex = text.TrimStart('#');
            uint v = System.Convert.ToUInt32(hex, 16);
            if (hex.Length <= 6)
            {
                v = (v << 8) | 0xff;
            }
            return new HTColor() { r = (byte)(v >> 24), g = (byte)(v >> 16), b = (byte)(v >> 8), a = (byte)v };
        }
    }

    /// <summary>
    /// A point or a size. It is a value, so a copy can move on without moving the original.
    /// </summary>
    public struct HTVec2D
    {
        public float x, y;
    }

    public struct HTRect
    {
        public float x, y, width, height;

        public HTRect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
