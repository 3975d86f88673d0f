/*
 * Holds the shared proto factory and forwards every encode and decode to it, so factory must be
 * set before either call.
 */
using Util;
using System.Net.Sockets;

namespace Net
{
    public class NetHelper
    {
        static IProtoFactory m_factory;
        public static IProtoFactory factory { get { return m_factory; } set { m_factory = value; } }
        public static object Decode(IStream ms)
        {
            return factory.Decode(ms);
        }

        public static void Encode(object proto, IStream ms)
        {
            factory.Encode(proto, ms);
        }
    }
}
