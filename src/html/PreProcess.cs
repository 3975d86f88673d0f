/*
 * Rewrites text items that begin with one of three marker prefixes, after parsing. Word entries
 * lose the marker and take a fixed colour. Phonetic entries lose the marker, have their characters
 * remapped to IPA symbols and are wrapped in square brackets. Content entries only lose the
 * marker. Items that are not TextContent, or have no marker, are left as they are.
 */
using System.Text;

namespace html {
    public class Preprocess {
        enum TxtType {
            None,
            Word,       //单词
            Speech,     //音标
            Content,    //释义
        }

        /// <summary>
        /// The markers are checked in this order, so text carrying more than one is handled only by
        /// the first that matches.
        /// </summary>
        public const string wordFlag = "`1`";
        public const string speechFlag = "`2`";
        public const string contentFlag = "`3`";

        static HTColor color = HTColor.Parse("#465799");
        static StringBuilder sb = new StringBuilder();

        /// <summary>
        /// Builds a 28 by 28 image item whose link carries the given text.
        /// </summary>
        static ImagContent Speaker(string text) {
            var con = Util.PoolObj<ImagContent>.Alloc();
            con.name = "dj_01";
            con.link = text;
            con.width = 28;
            con.height = 28;
            return con;
        }

        public static void Regular(HtmlContent content) {
            for (int i = 0; i < content.contents.Count; ++i) {
                var txt = content.contents[i] as TextContent;
                if (txt == null)
                    continue;
                if (txt.text.StartsWith(wordFlag)) {
                    txt.text = txt.text.Substring(wordFlag.Length);
                    txt.color = color;
                }
                else if (txt.text.StartsWith(speechFlag)) {
                    // The builder is static and reused, so it is emptied before each use.
                    sb.Length = 0;
                    var txt3 = PhoneticMap(txt.text.Substring(speechFlag.Length));
                    // If nothing follows the marker, the text becomes empty rather than "[]".
                    if (txt3.Length > 0) {
                        sb.Append("[").Append(txt3).Append("]");
                    }
                    txt.text = sb.ToString();
                    txt.color = color;
                }
                else if (txt.text.StartsWith(contentFlag)) {
                    txt.text = txt.text.Substring(contentFlag.Length);
                }
            }
        }
        /// <summary>
        /// Replaces placeholder characters with IPA symbols one for one, so the length never
        /// changes. For example, "5kAt" becomes "ˈkæt". The listed no-op cases and every other
        /// character pass through unchanged.
        /// </summary>
        static string PhoneticMap(string src) {
            char[] chars = src.ToCharArray();
            for (int i = 0; i < chars.Length; ++i) {
                switch (chars[i]) {
                    case '5': chars[i] = 'ˈ'; break;    //ˈ
                    case '7':
                    case '9': chars[i] = 'ˌ'; break;    //ˌ    
                    case 'A': chars[i] = 'æ'; break;    //æ    
                    case 'B': chars[i] = 'ɑ'; break;    //ɑ
                    case 'C':
                    case 'R': chars[i] = 'ɔ'; break;    //ɔ    
                    case 'E': chars[i] = 'ə'; break;    //ə
                    case 'F': chars[i] = 'ʃ'; break;    //ʃ
                    case 'I': chars[i] = 'ɪ'; break;    //ɪ
                    case 'J': chars[i] = 'ʊ'; break;    //ʊ
                    case 'N': chars[i] = 'ŋ'; break;    //ŋ
                    case 'Q': chars[i] = 'ʌ'; break;    //ʌ
                    case '^': chars[i] = 'ɡ'; break;    //ɡ
                    case 'T': chars[i] = 'ð'; break;    //ð
                    case 'U': chars[i] = 'u'; break;    //u
                    case 'V': chars[i] = 'ʒ'; break;    //ʒ
                    case 'W': chars[i] = 'θ'; break;    //θ
                    case '\\':chars[i] = 'ɜ'; break;    //ɜ
                    case '6':
                    case '8':
                    case 'D':
                    case 'G':
                    case 'H':
                    case 'K':
                    case 'L':
                    case 'M':
                    case 'O':
                    case 'P':
                    case 'S':
                    case 'X':
                    case 'Y':
                    case 'Z':
                    case '[':
                    case ']':
                        break;
                    default:
                        break;
                }
            }
            return new string(chars);
        }
    }
}
