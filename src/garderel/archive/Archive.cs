/*
 * Declares row classes for SQLite tables: one data blob per player, login records, and several
 * tables of English–Chinese word pairs. Each word table uses the English text as its primary key,
 * returns it as key for IV<string>, and converts to and from the plain Knowledge pair through T
 * and F. Knowledge and RandomTemp hold the same two strings as public fields and have no key
 * attribute.
 */
namespace garderel.archive
{
    /// <summary>
    /// Holds one row per playerId; the bytes in zipData are stored as given and are not read or
    /// checked here.
    /// </summary>
    public class Archive
    {
        [SQLite.PrimaryKey]
        public long playerId { get; set; }
        public byte[] zipData { get; set; }
    }

    /// <summary>
    /// Login rows are keyed by their own int key rather than by playerId, so one playerId may
    /// appear in several rows.
    /// </summary>
    public class Player
    {
        [SQLite.PrimaryKey]
        public int key { get; set; }

        public int channel { get; set; }
        public string account { get; set; }
        public string password { get; set; }

        public long playerId { get; set; }
    }

    public class Knowledge
    {
        public string english;
        public string chinese;
    }

    public class RandomTemp
    {
        public string english;
        public string chinese;
    }

    /// <summary>
    /// Keyed by the English text, so a word can be ignored only once. key returns the same property.
    /// </summary>
    public class KnowledgeIngore : IV<string>
    {
        [SQLite.PrimaryKey]
        public string english { get; set; }

        public string key { get { return english; } }
    }

    /// <summary>
    /// Because the key is the English text, inserting the same word with a different Chinese
    /// meaning clashes with the existing row instead of adding a second one.
    /// </summary>
    public class KnowledgeWrongs : IV<string>
    {
        [SQLite.PrimaryKey]
        public string english { get; set; }
        public string chinese { get; set; }

        public string key { get { return english; } }

        /// <summary>
        /// Copies only the two strings, so the plain pair loses any table-specific columns.
        /// </summary>
        public Knowledge T()
        {
            return new Knowledge() { english = english, chinese = chinese };
        }

        /// <summary>
        /// Builds a new row from the argument alone and never reads this instance. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public KnowledgeWrongs F(Knowledge from)
        {
            return new KnowledgeWrongs() { english = from.english, chinese = from.chinese };
        }
    }

    public class KnowledgeRandom : IV<string>
    {
        [SQLite.PrimaryKey]
        public string english { get; set; }
        public string chinese { get; set; }

        /// <summary>
        /// right and total are not filled by T or F; T drops them, and F leaves both at 0.
        /// </summary>
        public int right { get; set; }

        public int total { get; set; }

        public string key { get { return english; } }

        public Knowledge T()
        {
            return new Knowledge() { english = english, chinese = chinese };
        }

        public KnowledgeRandom F(Knowledge from)
        {
            return new KnowledgeRandom() { english = from.english, chinese = from.chinese };
        }
    }

    public class KnowledgeEnglish : IV<string>
    {
        [SQLite.PrimaryKey]
        public string english { get; set; }
        public string chinese { get; set; }

        public string key { get { return english; } }

        public Knowledge T()
        {
            return new Knowledge() { english = english, chinese = chinese };
        }

        public KnowledgeEnglish F(Knowledge from)
        {
            return new KnowledgeEnglish() { english = from.english, chinese = from.chinese };
        }
    }

    public class KnowledgeChinese : IV<string>
    {
        [SQLite.PrimaryKey]
        public string english { get; set; }
        public string chinese { get; set; }

        public string key { get { return english; } }

        public Knowledge T()
        {
            return new Knowledge() { english = english, chinese = chinese };
        }

        public KnowledgeChinese F(Knowledge from)
        {
            return new KnowledgeChinese() { english = from.english, chinese = from.chinese };
        }
    }

    public class KnowledgeSpell : IV<string>
    {
        [SQLite.PrimaryKey]
        public string english { get; set; }
        public string chinese { get; set; }

        public string key { get { return english; } }

        public Knowledge T()
        {
            return new Knowledge() { english = english, chinese = chinese };
        }

        public KnowledgeSpell F(Knowledge from)
        {
            return new KnowledgeSpell() { english = from.english, chinese = from.chinese };
        }
    }

    /// <summary>
    /// Same shape as the other word tables, and converted by T and F in the same way.
    /// </summary>
    public class KnowledgeVoice : IV<string>
    {
        [SQLite.PrimaryKey]
        public string english { get; set; }
        public string chinese { get; set; }

        public string key { get { return english; } }

        public Knowledge T()
        {
            return new Knowledge() { english = english, chinese = chinese };
        }

        public KnowledgeVoice F(Knowledge from)
        {
            return new KnowledgeVoice() { english = from.english, chinese = from.chinese };
        }
    }
}
