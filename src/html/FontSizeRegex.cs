/*
 * Handlers for Unity-style inline rich-text tags. Each Parse reads one regex match, writes the
 * tag's effect (size, colour, bold, italic or underline) into the TextContent it is given, and
 * returns the text between the tags. The caller then parses that inner text again, so nested tags
 * are handled.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace html {
	public class FontSizeRegex : IRichRegex
	{
		public readonly static Regex regex = new Regex("<size=[0-9]*>(.*?)(</size>)", RegexOptions.Singleline);
		public string Parse(Match match, TextContent old)
		{
			StringBuilder sb = new StringBuilder();
			// Starts at index 6 to skip "<size=" and collects digits up to the first '>'. For
			// "<size=24>hi</size>" (length 18), '>' is at 8, sb holds "24", and Substring(9, 18 -
			// 8 - 8) returns "hi".
			for (int i = 6; i < match.Value.Length; ++i)
			{
				if (match.Value[i] != '>')
					sb.Append(match.Value[i]);
				else
				{
					int fontSize;
					// If the digits are missing or not a number, the size is left unchanged. The
					// inner text is still returned.
					if (int.TryParse(sb.ToString(), out fontSize))
					{
						old.size = fontSize;
					}
					// The 8 removed characters are the closing '>' itself and the 7-character
					// "</size>".
					return match.Value.Substring(i + 1, match.Value.Length - i - 8);
				}
			}
			return string.Empty;
		}

		public static StringBuilder Encode(StringBuilder sb, int fontSize)
		{
			// Does the reverse of Parse: it wraps the builder's existing contents in a size tag,
			// in place.
			return sb.Insert(0, "<size=" + fontSize + ">").Append("</size>");
		}
	}

	/// <summary>
	/// "&lt;color=#RRGGBB[AA]&gt;…&lt;/color&gt;": the colour goes to the style, the inner text is
	/// returned.
	/// </summary>
	public class ColorRegex : IRichRegex
	{
		public string Parse(Match match, TextContent old)
		{
			int end = match.Value.IndexOf('>');
			// Skips the 7 characters of "<color=" so the '#' stays. For "<color=#FF0000>", end is
			// 14 and the substring is "#FF0000".
			old.color = HTColor.Parse(match.Value.Substring(7, end - 7));
			return match.Groups[1].Value;
		}
	}

	public class BoldRegex : IRichRegex
	{
		public string Parse(Match match, TextContent old)
		{
			old.style |= HTFontStyle.Bold;
			return match.Groups[1].Value;
		}
	}

	public class ItalicRegex : IRichRegex
	{
		public string Parse(Match match, TextContent old)
		{
			old.style |= HTFontStyle.Italic;
			return match.Groups[1].Value;
		}
	}

	public class UnderlineRegex : IRichRegex
	{
		public string Parse(Match match, TextContent old)
		{
			old.style |= HTFontStyle.Underline;
			return match.Groups[1].Value;
		}
	}
}
