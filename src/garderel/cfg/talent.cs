/*
 * Defines effect rows with timing fields, a target filter, an _effValue, priority, overlap and an
 * attach socket; talent rows carrying a list of _effValue effects; and glory rows whose _param
 * gives a radius, a skill.Type and a list of effect ids. The _socket enum is also the socket type
 * in skill display and talent rows.
 */
namespace garderel.cfg
{
    public class effect
    {
        public enum _socket
        {
            Foot = 0,
            Body = 1,
            Head = 2,
            Area2d = 3,
            Attack = 4,
        }

        [Util.PrimaryKey] public int id;
        public string name;
        public string icon;
        public bool display; //是否可以显示，如果为false，那么就直接不显示的
        public string des; //用于显示
        public int groupId;
        public _targetType targetType;
        public _effValue value;
        public int duration; //持续时间
        public int delayActive; //延迟生效，也就是说受到buff后需要经过多少时间才生效
        public int interval; //每隔多长时间触发一次
        public int priority;
        public int overlapped;
        public string fx;
        public _socket socket;
    }

    public class talent
    {
        [Util.PrimaryKey] public int id;
        public string name;
        public string icon;
        public _skiTag tag;
        public string des; // 需要计算具体的值 => Enim.Exp(num) 
        public System.Collections.Generic.List<_effValue> effects;
        public string fx;
        public effect._socket socket;
    }

    public class glory
    {
        public class _param
        {
            public int radius;
            /// <summary>
            /// Takes skill.Type values, where 5 and 6 include the MASK bit 4.
            /// </summary>
            public skill.Type type;
            public int[] effectIds;
        }

        [Util.PrimaryKey] public int id;
        public string name;
        public string icon;
        public _skiTag tag;
        public string des; // 需要计算具体的值 => Enim.Exp(num) 
        //表演
        public _targetType targetType;
        public _param param;
        //表演参数
        public string fx;
        public effect._socket socket;
    }
}
