/*
 * A keyed row with a name, icon and level, and one effect given as a LiveEffectType, a subtype and
 * int parameters.
 */
namespace garderel.cfg
{
    public class skiLive
    {
        public class _effect
        {
            public LiveEffectType type;
            public int subType;
            public int[] sparam;
        }

        [Util.PrimaryKey] public int id; //动态counter小
        public string name;
        public string icon;
        public int lv;
        public _effect eff;
    }
}
