/*
 * Checks and masks text against the table's listed words: Invalid reports whether any record's des
 * occurs in the text, and Replace swaps each occurrence for asterisks of the same length.
 */
namespace garderel.tab
{
    public class illegal : config.CSVTable<illegal, int, cfg.illegal>
    {
        static System.Collections.Generic.Dictionary<int, string> stars = new System.Collections.Generic.Dictionary<int, string>();

        public bool Invalid(string result)
        {
            return RecordList.Exists(it => result.Contains(it.des));
        }

        public string Replace(string result)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder(result);

            for (int i = 0; i < RecordList.Count; ++i)
            {
                string star = null;
                int len = RecordList[i].des.Length;

                // Mask strings are cached per length in a static dictionary shared by all
                // instances, so every 3-character word reuses one "***".
                if (!stars.TryGetValue(len, out star))
                {
                    stars.Add(len, star = new string('*', len));
                }

                // Records apply in list order, so a word masked earlier can stop a later
                // overlapping word from matching.
                str = str.Replace(RecordList[i].des, star);
            }

            return str.ToString();
        }
    }
}
