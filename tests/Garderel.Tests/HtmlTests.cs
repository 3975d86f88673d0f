using System.Collections.Generic;
using System.Linq;
using html;
using Xunit;

namespace Garderel.Tests
{
    public class HtmlTests
    {
        public HtmlTests()
        {
            Boot.Init();
            // The managers the game's boot makes that fonts and sprites come from.
            if (BundleManager.Inst() == null) new BundleManager();
            if (SpritesManager.Inst() == null) new SpritesManager();
            if (FontManager.Inst() == null) new FontManager();
        }

        // The stand-in font makes a size-20 glyph below U+0100 10 wide and 20 high; text made with a
        // default TextContent is size 20, so an empty line is 20 high.
        static DeviceImpl Render(string src, float width, TextWrapMode wrapMode = TextWrapMode.MultiLine)
        {
            var dev = new DeviceImpl(new TextContent()) { align = (uint)HTVertAlign.VTop << 16 };
            dev.Render(Parser.Load(src, new TextContent(), dev), new HTVec2D() { x = width }, new HTVec2D() { y = 1 }, wrapMode);
            return dev;
        }

        static List<Vert> Verts(IDraw draw)
        {
            return ((IDrawGeometry)draw).verts;
        }

        // An HTML snippet with colour, bold, a link and an image, laid out by the layout device
        // into lines of quads sized from the font's glyphs; the image does not fit the first line.
        [Fact]
        public void HtmlSnippetIsLaidOutIntoQuads()
        {
            var def = new TextContent();
            var dev = new DeviceImpl(def) { align = (uint)HTVertAlign.VTop << 16 };
            var content = Parser.Load("<font size=\"20\" color=\"#FF0000\"><b>Hi</b></font> and <a href=\"word:7\">hello</a><img src=\"dj_01\" width=\"30\" height=\"30\"/>", def, dev);
            var hi = (TextContent)content.contents[0];
            Assert.True(hi.Mask(HTFontStyle.Bold));
            Assert.Equal("hello", ((TextContent)content.contents[2]).text);

            dev.Render(content, new HTVec2D() { x = 120, y = 50 }, new HTVec2D() { x = 0, y = 1 }, TextWrapMode.MultiLine);
            Assert.Equal(2, dev.chunks.Count);
            Assert.Equal(new[] { 3, 1 }, dev.chunks.Select(c => c.draws.Count));
            Assert.Equal(120f, dev.contentSize.x);
            Assert.Equal(50f, dev.contentSize.y);

            // "Hi": two red quads, four corners each, top-left first, on the first line.
            var red = Verts(dev.chunks[0].draws[0]);
            Assert.Equal(8, red.Count);
            Assert.Equal(new UnityEngine.Vector3(0, 0), red[0].position);
            Assert.Equal(new UnityEngine.Vector3(10, -20), red[2].position);
            Assert.Equal(new UnityEngine.Vector3(20, 0), red[7].position);
            Assert.All(red, v => Assert.Equal(HTColor.Parse("#ff0000"), v.color));
            Assert.All(Verts(dev.chunks[0].draws[1]), v => Assert.Equal(HTColor.white, v.color));

            var link = dev.chunks[0].draws[2];
            Assert.Equal("word:7", link.link);
            var box = link.Box(dev);
            Assert.Equal(new[] { 70f, 0f, 50f, 20f }, new[] { box.x, box.y, box.width, box.height });
            Assert.Equal(20, Verts(link).Count);

            // The image, 30 square, opens the second line, which grows to its height.
            var image = Verts(dev.chunks[1].draws[0]);
            Assert.Equal(4, image.Count);
            Assert.Equal(new UnityEngine.Vector3(0, -20), image[0].position);
            Assert.Equal(new UnityEngine.Vector3(30, -50), image[2].position);
            Assert.Equal(new UnityEngine.Vector2(1, 0), image[2].uv);
            Assert.Equal(30f, dev.chunks[1].height);
        }

        // A font tag without a size keeps the size its text inherits: "g" is a size-20 quad after
        // "plain ".
        [Fact]
        public void FontWithoutSizeKeepsTheInheritedSize()
        {
            var green = Verts(Render("plain <font color=\"#00FF00\">green</font> words", 200).chunks[0].draws[1]);
            Assert.Equal(new UnityEngine.Vector3(70, -20), green[2].position);
        }

        // Unity-style rich text: colour (alpha form too), bold, size and inline images split into
        // pieces, each with its style; nested tags add up.
        [Fact]
        public void RichSplitsUnityTagsIntoStyledPieces()
        {
            var list = Parser.Rich("a<color=#00ff0080>b<b>c</b></color><size=30>d</size><e name=x/>f", new TextContent());
            var pieces = list.Where(c => !(c is TextContent t) || t.text.Length > 0).ToList();
            Assert.Equal("a b c d [img] f", string.Join(" ", pieces.Select(c => c is TextContent t ? t.text : "[img]")));
            var green = new HTColor() { g = 255, a = 128 };
            var a = (TextContent)pieces[0]; var b = (TextContent)pieces[1]; var c = (TextContent)pieces[2]; var d = (TextContent)pieces[3];
            Assert.Equal(HTColor.white, a.color);
            Assert.Equal(green, b.color);
            Assert.False(b.Mask(HTFontStyle.Bold));
            Assert.Equal(green, c.color);
            Assert.True(c.Mask(HTFontStyle.Bold));
            Assert.Equal(30, d.size);
            Assert.Equal(HTColor.white, d.color);
            Assert.Equal(20, ((ImagContent)pieces[4]).width);
            Assert.Equal(20, ((TextContent)pieces[5]).size);

            Parser.Free(list);
            Assert.Empty(list);
        }

        // Marked word-book text: a text node's lines become pieces with newlines between; the word
        // and the phonetic are recoloured, the phonetic mapped to IPA in brackets (none if empty).
        [Fact]
        public void RegularRecoloursWordAndPhonetic()
        {
            var content = Parser.Load("`1`apple\n`2`5ApEl\r\n`3`n. fruit<br>`2`", null);
            Preprocess.Regular(content);
            Assert.Equal("apple|\n|[ˈæpəl]|\n|n. fruit|\n|", string.Join("|", content.contents.Select(c => c is TextContent t ? t.text : "\n")));
            var blue = HTColor.Parse("#465799");
            Assert.Equal(new[] { blue, blue, HTColor.white, blue }, content.contents.OfType<TextContent>().Select(t => t.color));
        }

        // spin and p tags keep horizontal alignment in the low 16 bits and vertical in the high 16;
        // a line takes its first piece's horizontal alignment, each piece sits at the line's top,
        // middle or bottom by its own.
        [Fact]
        public void AlignmentsPackApartAndPlacePieces()
        {
            var dev = Render("<spin VALIGN=TOP>a</spin><img src=x width=10 height=40 /><spin valign=bottom>b</spin>c<p ALIGN=CENTER VALIGN=BOTTOM>r</p>", 100);
            var texts = dev.chunks.SelectMany(l => l.draws).ToList();
            Assert.Equal(new[] { 4, 1 }, dev.chunks.Select(l => l.draws.Count));
            Assert.Equal((uint)HTHoriAlign.Center | (uint)HTVertAlign.VBottom << 16, Parser.Load("<p ALIGN=CENTER VALIGN=BOTTOM>r</p>", null).contents.OfType<TextContent>().Single().align);
            Assert.Equal(HTHoriAlign.Center, dev.chunks[1].halign);
            Assert.Equal(40f, dev.chunks[0].height);
            // The top-left corner of a, the image, b, c and r.
            Assert.Equal(new[] { (0f, 0f), (10f, 0f), (20f, -20f), (30f, -10f), (45f, -40f) },
                texts.Select(d => (Verts(d)[0].position.x, Verts(d)[0].position.y)));
        }

        // MultiLine cuts after the last space that fits, or between characters in a word longer than
        // the line; Truncate keeps what fits on one line; Overflow keeps one line however long.
        [Fact]
        public void LinesBreakByWrapMode()
        {
            const string src = "one two three abcdefgh";
            var dev = Render(src, 60);
            Assert.Equal(new[] { 3, 3, 5, 6, 2 }, dev.chunks.Select(l => Verts(l.draws.Single()).Count / 4));
            Assert.Equal(60f, dev.contentSize.x);
            Assert.Equal(100f, dev.contentSize.y);
            Assert.Equal(-80f, Verts(dev.chunks[4].draws[0])[0].position.y);

            dev = Render(src + "<img src=x/>", 60, TextWrapMode.Truncate);
            Assert.Equal(6, Verts(dev.chunks.Single().draws.Single()).Count / 4);

            dev = Render(src, 60, TextWrapMode.Overflow);
            Assert.Equal(22, Verts(dev.chunks.Single().draws.Single()).Count / 4);
            Assert.Equal(220f, dev.contentSize.x);
        }
    }
}
