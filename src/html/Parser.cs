/*
 * Turns markup strings into flat lists of content items for layout. Load parses its string
 * argument as HTML text with HtmlAgilityPack and walks the node tree. Each child gets a clone of
 * the inherited TextContent, Visit changes that clone from the tag and its attributes, and Parse
 * recurses with it. Leaf text becomes TextContent items, and NewlineContent items are inserted for
 * block tags. Rich handles Unity-style inline tags instead. Normal splits the text around the
 * first tag found, RegexDef applies that tag's style, and both recurse on the remaining pieces.
 * Style clones are disposed once their subtree or segment is done.
 */
using System.Collections.Generic;
using System.Text;
using HtmlAgilityPack;
using System.Text.RegularExpressions;
using UnityEngine;
using Util;

namespace html {

	public class Parser {

		private class PatternRegex {
			public string pattern;
			public IRichRegex regex;
		}
		/// <summary>
		/// Fallback device used when Load gets none. It measures every item as zero size and draws
		/// nothing; only NewChunk keeps state, a list that Render clears.
		/// </summary>
		private class DefaultDeviceImpl : IDevice
		{
			private List<Chunk> m_chunks = new List<Chunk>();
			public uint align { get; set; }
			public HTVec2D metricSize { get { return new HTVec2D(); } }
			public HTVec2D contentSize { get; set; }
			public HTVec2D CaculateSize(string name, ImagContent def){return new HTVec2D();}
			public HTVec2D CaculateSize(string text, TextContent def){return new HTVec2D();}
			public void Render(HtmlContent content, HTVec2D window, HTVec2D pivot, TextWrapMode wrapMode)
            {
				m_chunks.Clear();
			}
			public Chunk NewChunk(float y, HTHoriAlign halign)
			{
				Chunk chunk = PoolObj<Chunk>.Alloc();
				chunk.Initialize(this, y, halign);
				m_chunks.Add(chunk);
				return chunk;
			}
			public IDraw Draw(HTVec2D rc, string text, TextContent def) { return null; }
			public IDraw Draw(HTVec2D rc, string text, ImagContent def) { return null; }
			public void Free(IDraw draw) {}
		}
		/// <summary>
		/// m_riches is built from this array, so both arrays share indexes. RegexDef uses index i
		/// of one to pick the handler at index i of the other, which means an entry added here gets
		/// its regex automatically.
		/// </summary>
		private static readonly PatternRegex[] m_pr = new PatternRegex[]{
			new PatternRegex(){pattern = @"<color=#[a-fA-F0-9]{8}>(.*?)(</color>)", regex = new ColorRegex()},
			new PatternRegex(){pattern = @"<color=#[a-fA-F0-9]{6}>(.*?)(</color>)", regex = new ColorRegex()},
			new PatternRegex(){pattern = @"<b>(.*?)(</b>)", regex = new BoldRegex()},
			new PatternRegex(){pattern = @"<i>(.*?)(</i>)", regex = new ItalicRegex()},
			new PatternRegex(){pattern = @"<u>(.*?)(</u>)", regex = new UnderlineRegex()},
			new PatternRegex(){pattern = @"<size=[0-9]*>(.*?)(</size>)", regex = new FontSizeRegex()},
		};
		/// <summary>
		/// Matches self-closing "&lt;e .../&gt;" tags. Normal turns each one into an image
		/// placeholder.
		/// </summary>
		private static readonly Regex m_image = new Regex(@"<e (.*?)/>", RegexOptions.Singleline);
		private static readonly Regex m_rich;
		private static readonly Regex[] m_riches;
		private static IDevice m_ht = new DefaultDeviceImpl();
		/// <summary>
		/// Joins every pattern into one alternation "(p0|p1|...|p5)" so Normal can find the
		/// earliest tag of any kind in a single search. It also compiles each pattern on its own so
		/// RegexDef can tell which kind matched.
		/// </summary>
		static Parser()
		{
			m_riches = new Regex[m_pr.Length];
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < m_pr.Length; ++i)
			{
				if (i == 0) sb.Append('(');
				sb.Append(m_pr[i].pattern);
				sb.Append(i != m_pr.Length - 1 ? '|' : ')');
				m_riches[i] = new Regex(m_pr[i].pattern, RegexOptions.Singleline);
			}
			m_rich = new Regex(sb.ToString(), RegexOptions.Singleline);
		}

		public static HtmlContent Load(string url, TextContent def, IDevice dev = null)
		{
			HtmlContent con = new HtmlContent();
			// A null or empty string gives an empty HtmlContent, not an error.
			if (!string.IsNullOrEmpty(url))
            {
				var doc = new HtmlDocument();
                // The argument is parsed as markup text; it is not fetched as an address.
                doc.LoadHtml(url);
                if (def == null)
                {
                    def = new TextContent();
                }
                if (dev == null)
                {
                    dev = m_ht;
                }
				Parse(doc.DocumentNode, def, dev, con);
			}
			return con;
		}

		public static List<IContent> Rich(string txt, TextContent def)
		{
			List<IContent> contents = new List<IContent>();
			Normal(txt, def, contents);
			return contents;
		}

		public static void Free(IList<IContent> contexts)
		{
			// Expects every item to be an AutoRelease. Each one is disposed and then the list is
			// emptied.
			for (int i = 0; i < contexts.Count; ++i)
			{
				((contexts[i] as AutoRelease)).Dispose();
			}
			contexts.Clear();
		}

		#region HTML分析
		private static void Parse(HtmlNode parent, TextContent def, IDevice dev, HtmlContent html)
		{
			if (parent.ChildNodes.Count > 0)
			{
				for (int i = 0; i < parent.ChildNodes.Count; ++i)
				{
					HtmlNode node = parent.ChildNodes[i];
					// Each child gets its own clone, so a tag's style reaches that child's
					// descendants but never its later siblings.
					TextContent tmp = def.Clone();
					Visit(node, tmp, dev, html);
					Parse(node, tmp, dev, html);
					// The clone is disposed only after the whole subtree has been visited and
					// parsed.
					tmp.Dispose();
					// Headings add their line break after their contents, while p, div, li and br
					// add theirs in Visit, before the contents.
					switch (node.Name) {
					case "h1" :
					case "h2" :
					case "h3" :
					case "h4" :
					case "h5" :
					case "h6" :
						html.contents.Add(PoolObj<NewlineContent>.Alloc());
						break;
					}
				}
			}
			else
			{
				string txt = parent.InnerText;
				if (!string.IsNullOrEmpty(txt))
				{
					// Splitting on both characters turns "a\r\nb" into "a", "" and "b". Empty
					// pieces are skipped, so one NewlineContent is placed between "a" and "b", and
					// none before the first non-empty piece.
					string[] txts = txt.Split(new[] { '\r', '\n' });
					bool needNewline = true;
					for (int i = 0; i < txts.Length; ++i)
					{
						if (!string.IsNullOrEmpty(txts[i]))
						{
							if (!needNewline)
							{
								html.contents.Add(new NewlineContent());
							}
							else
							{
								needNewline = false;
							}
							TextContent con = def.Clone();
							con.text = txts[i];
							html.contents.Add(con);
						}
					}
				}
			}
		}
		/// <summary>
		/// Changes def in place, so every effect here applies to the node and, through Parse, to
		/// all its descendants. Block tags and img add items to html directly.
		/// </summary>
		private static void Visit(HtmlNode no, TextContent def, IDevice dev, HtmlContent html)
		{
			string tmp = null;
			string name = no.Name;
			switch (name)
			{
				case "spin":
					ExctractAligns(def, no);
					break;
				case "p":
					html.contents.Add(new NewlineContent());
					ExctractAligns(def, no);
					break;
				case "effect":
					tmp = no.GetAttributeValue("name", string.Empty);
					// Without a name attribute, the effect tag changes nothing, not even the
					// effect colour. An unknown name keeps the inherited effect but still reads
					// the colour.
					if (!string.IsNullOrEmpty(tmp))
					{
						switch (tmp)
						{
							case "shadow":
								def.effect = HTTextEffect.Shadow;
								break;
							case "outline":
								def.effect = HTTextEffect.Outline;
								break;
						}
						tmp = no.GetAttributeValue("color", string.Empty);
						if (!string.IsNullOrEmpty(tmp))
						{
							def.effectColor = HTColor.Parse(tmp);
						}
					}
					break;
				case "u":
					def.style |= HTFontStyle.Underline;
					break;
				case "s":
				case "strike":
					def.style |= HTFontStyle.Strike;
					break;
				case "code":
					break;
				case "b":
					def.style |= HTFontStyle.Bold;
					break;
				case "i":
					def.style |= HTFontStyle.Italic;
					break;
				case "a":
					def.link = no.GetAttributeValue("href", string.Empty);
					break;
				case "font":
					tmp = no.GetAttributeValue("face", string.Empty);
					def.face = !string.IsNullOrEmpty(tmp) ? tmp : def.face;
					tmp = no.GetAttributeValue("size", string.Empty);
					// Missing attributes keep the inherited face, size or colour.
					def.size = !string.IsNullOrEmpty(tmp) ? Convert(tmp) : def.size;
					tmp = no.GetAttributeValue("color", string.Empty);
					def.color = !string.IsNullOrEmpty(tmp) ? HTColor.Parse(tmp) : def.color;
					break;
				case "color":
					tmp = no.GetAttributeValue("color", string.Empty);
					def.color = !string.IsNullOrEmpty(tmp) ? HTColor.Parse(tmp) : def.color;
					break;
				case "div":
				case "li":
				case "br":
					html.contents.Add(PoolObj<NewlineContent>.Alloc());
					break;
				case "atlas":
					html.atlas = no.GetAttributeValue("src", string.Empty);
					break;
				case "img":
					tmp = no.GetAttributeValue("src", string.Empty);
					if (!string.IsNullOrEmpty(tmp))
					{
						ImagContent con = PoolObj<ImagContent>.Alloc();
						con.name = no.GetAttributeValue("src", string.Empty);
						con.link = no.GetAttributeValue("link", string.Empty);
                        // raw is true for any type value other than "sprite". A missing type
                        // attribute counts as "sprite".
                        con.raw = no.GetAttributeValue("type", "sprite") != "sprite";
						con.width = Convert(no.GetAttributeValue("width", string.Empty));
						con.height = Convert(no.GetAttributeValue("height", string.Empty));
						con.fps = Convert(no.GetAttributeValue("fps", string.Empty));
						con.idx = Convert(no.GetAttributeValue("id", string.Empty));
						html.contents.Add(con);
					}
					break;
			}
		}

		private static int Convert(string tmp)
		{
			// An empty value gives 0. A non-numeric value makes int.Parse throw a FormatException.
			return !string.IsNullOrEmpty(tmp) ? int.Parse(tmp) : 0;
		}

		private static void ExctractAligns(TextContent def, HtmlNode no)
		{
			string hori = no.GetAttributeValue("ALIGN", string.Empty);
			string vert = no.GetAttributeValue("VALIGN", string.Empty);
			// Alignment is reset on every spin or p tag, so a tag with no ALIGN or VALIGN clears
			// any inherited alignment. Horizontal goes in the low 16 bits and vertical in the high
			// 16, as AnchorMask packs them.
			def.align = 0;
			if (!string.IsNullOrEmpty(hori))
			{
				switch (hori.ToUpperInvariant())
				{
					case "CENTER":
						def.align |= (uint)HTHoriAlign.Center;
						break;
					case "JUSTIFY":
						def.align |= (uint)HTHoriAlign.Center;
						break;
					case "RIGHT":
						def.align |= (uint)HTHoriAlign.Right;
						break;
					case "LEFT":
					// Any unknown ALIGN value falls back to left.
					default:
						def.align |= (uint)HTHoriAlign.Left;
						break;
				}
			}
			if (!string.IsNullOrEmpty(vert))
			{
				switch (vert.ToUpperInvariant())
				{
					case "TOP":
						def.align |= (uint)HTVertAlign.VTop << 16;
						break;
					case "BOTTOM":
						def.align |= (uint)HTVertAlign.VBottom << 16;
						break;
					case "MIDDLE":
					// Any unknown VALIGN value falls back to middle.
					default:
						def.align |= (uint)HTVertAlign.VCenter << 16;
						break;
				}
			}
		}
		#endregion

		#region 富文本分析
		/// <summary>
		/// Called with the text of one m_rich match, so it starts with a tag. The first pattern
		/// that matches at index 0 applies its style to def, and the inner text is parsed again
		/// with that def. If no pattern matches at index 0, the text adds nothing.
		/// </summary>
		private static void RegexDef(string txt, TextContent def, List<IContent> contents) {
			for (int i = 0; i < m_riches.Length; ++i)
            {
				Match match = m_riches[i].Match(txt);
				if (match.Success && match.Index == 0) {
					txt = m_pr[i].regex.Parse(match, def);
					Normal(txt, def, contents);
					return;
				}
			}
		}
		private static void Normal(string txt, TextContent def, List<IContent> contents)
		{
			if (string.IsNullOrEmpty(txt)) return;
			Match match = m_rich.Match(txt);
			if (match.Success)
			{
				// For "a<b>x</b>c" the match is at 1 with length 8. The pieces are "a", the tag
				// "<b>x</b>", and Substring(9, 10 - 8 - 1) = "c". Each piece gets its own clone,
				// so a style from the tag stays inside it.
				Normal(txt.Substring(0, match.Index), def.Clone(), contents);
				RegexDef(match.Value, def.Clone(), contents);
				Normal(txt.Substring(match.Index + match.Length, txt.Length - match.Length - match.Index), def.Clone(), contents);
			}
			else
			{
				// This branch runs only when no rich tag is left. Text between image tags becomes
				// text items, and each image tag becomes an unnamed ImagContent 20 wide.
				MatchCollection col = m_image.Matches(txt);
				if (col.Count > 0) {
					int a = 0;
					for (int i = 0; i < col.Count; ++i) {
						match = col[i];
						Make(txt.Substring(a, match.Index - a), def.Clone(), contents);
						ImagContent r = PoolObj<ImagContent>.Alloc();
						r.width = 20;
						contents.Add(r);
						a = match.Index + match.Length;
					}
					if (a < txt.Length) {
						Make(txt.Substring(a), def.Clone(), contents);
					}
				}
				else Make(txt, def.Clone(), contents);
			}
			// Normal owns def and disposes it. RegexDef relies on this, because it hands Normal
			// the clone it styled.
			def.Dispose();
		}
		private static void Make(string content, TextContent def, List<IContent> contents)
		{
			// Adds a clone of def built with the segment text, so def itself can still be disposed
			// by the caller.
			contents.Add(def.Clone(content));
		}
		#endregion

	}


}
