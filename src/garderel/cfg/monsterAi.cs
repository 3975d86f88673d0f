/*
 * Describes a monster AI script as a keyed list of nodes, each with an index, a random rate,
 * condition expressions kept as strings and actions made of a type, an id and a value; the
 * structured conds property is tagged Util.Ignore, unlike exprs.
 */
namespace garderel.cfg
{
    public class monsterAi
    {
        public class _cond
        {
            public string condType;
            public char compareType;
            public int value;
            public string id;
        }

        public class _action
        {
            public string actionType;
            public string id;
            public int value;
        }

        public class _node
        {
            public int index;
            public int randRate;

            [Util.Ignore] public System.Collections.Generic.IList<_cond> conds { get; set; }

            public string[] exprs;

            public _action[] actions;
        }

        [Util.PrimaryKey] public int id;

        [Util.ExcelX2] public System.Collections.Generic.List<_node> node;
    }
}
