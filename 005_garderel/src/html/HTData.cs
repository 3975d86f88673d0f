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
}
