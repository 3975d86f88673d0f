using System.Collections.Generic;

namespace Scripts
{
    public class Counter
    {
        public int count;
        public long total;
        public byte level;
        public string name = "counter";
        public Util.ILogger logger;

        public int Add(int value)
        {
            count += value;
            total += value;
            return count;
        }

        public string Hello(string who, int times)
        {
            return string.Join(" ", System.Linq.Enumerable.Repeat("hello " + who, times));
        }

        public void Log(string msg)
        {
            logger.Info(msg, null);
        }
    }
}
