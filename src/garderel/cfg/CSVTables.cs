/*
 * Small record types that other config rows embed as fields: weighted ids for emitter pools, item
 * id and count pairs for costs and drops, unlock and finish conditions, target filters, scene and
 * UI links, and icon pairs.
 */
namespace garderel.cfg
{
    public class _weight
    {
        public int id;
        public int weight;
    }

    public class _item
    {
        public int id;
        public int count;
    }

    public class _unlock
    {
        public UnlockType type;
        public int value;
    }

    public class _targetType
    {
        public GroundFly attackType;
        public Prof prof;
        public RangeType range;
    }

    public class _finish
    {
        public int type;
        public int id;
        public int value;
    }

    public class _link
    {
        public string scene;
        public string[] ui;
    }

    public class _icon
    {
        public string big;
        public string small;
    }
}
