/*
 * Builds display text from messageTip rows by filling numbered placeholders with the given
 * arguments.
 */
using System;
using garderel.tab;
using garderel.cfg;
using System.Text;

namespace garderel
{
    public class CodeStr
    {
        public static string StrValue(string desc,params object[] param)
        {
            if (param.Length>0)
            {
                var strbil = new StringBuilder(desc);
                for (int i = 0; i < param.Length; i++)
                {
                    // A literal replace of "{i}", so other braces stay as they are: "Lv {0}/{1}"
                    // with 3 and 10 gives "Lv 3/10".
                    strbil = strbil.Replace("{"+i+"}",param[i].ToString());
                }
                return strbil.ToString();
            }
            return desc;

        }
        public static string StrValue(int sn, params object[] param)
        {
            var data = CSingleton<tab.messageTip>.Instance.Find(sn);
            // A code with no row gives an empty string, as IntValue gives 0.
            return data!=null ? StrValue(data.des,param) : "";
        }

        public static int IntValue(int code)
        {
            var data = tab.messageTip.Inst().Find(code);
            return data!=null ? data.intV : 0;
        }
    }
    
}
