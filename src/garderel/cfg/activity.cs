/*
 * Defines two keyed config rows: shop offers, each with a page, a level range, an item, a weight,
 * a count and an item cost; and word packages, each holding a list of sub-packages with their
 * file, class ids and per-star drop entries.
 */
namespace garderel.cfg
{
    public class shop
    {
        [Util.PrimaryKey] public int id;
        public int page;
        public RangeValue lv;
        public int itemId;
        public string icon;
        public int weight;
        public int count;
        public _item cost;
    }

    public class wordPackage
    {
        /// <summary>
        /// Each drops entry carries a star value followed by three pairs of ints.
        /// </summary>
        public class _stardp
        {
            public int star;
            public int i1;
            public int c1;
            public int i2;
            public int c2;
            public int i3;
            public int c3;
        }

        public class _sub
        {
            [Util.PrimaryKey] public int packageId; //package id,系统从0开始
            public string packageName;
            public string file;
            public int classCount; //类别数量
            public int[] unitClassIds; //一个星球内的类别集合,总数不能低于单位数
            public _stardp[] drops;
        }

        [Util.PrimaryKey] public int id; //package id,系统从0开始
        public string category;

        [Util.ExcelX2] public System.Collections.Generic.List<_sub> packages;
    }
}
