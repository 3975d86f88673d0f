/*
 * String tags for parts of speech plus a link marker prefix. parts collects the sixteen tags in a
 * fixed order for iteration.
 */
namespace Util {
    public class PartsSpeech {
		/// <summary>
		/// LINK is a separate prefix marker and is not part of the parts array.
		/// </summary>
		public const string LINK = "@@@LINK=";

		public const string N      = "n.";
		public const string V      = "v.";
		public const string VI      = "vi.";
		public const string VT      = "vt.";
		public const string AUX    = "aux.";
		public const string MODAL  = "mod.";
		public const string PRON   = "pron.";
		public const string ADJ    = " adj.";
		public const string ADV    = "adv.";
		public const string NUM    = "num.";
		public const string CONJ   = "conj.";
		public const string ART    = "art.";
		public const string PREP   = "prep.";
		public const string INTERJ = "interj.";
		public const string PHASE  = "phase.";
		public const string ABBR   = "abbr.";

		public static string[] parts = new string[] {
			N, V, VI, VT, AUX, MODAL, PRON, ADJ, ADV, NUM, CONJ, ART, PREP, INTERJ, PHASE, ABBR
		};
    }
}
