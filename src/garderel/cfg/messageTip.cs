/*
 * A keyed message row: text, an int value, a code and a module name.
 */
namespace garderel.cfg
{
    public class messageTip
    {
        [Util.PrimaryKey] public int id;
        public string des;
        public int intV;
        public string ecode;
        public string module;
    }
}
