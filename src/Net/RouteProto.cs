/*
 * Wraps a proto addressed to one player. The static Write frames already-encoded bytes, while the
 * instance Write encodes the nested proto. Read expects the PID already consumed and reads
 * playerId, then the nested proto.
 */
using Util;
using System;

namespace Net
{
    public class RouteProto : ISerializable, IDisposable
    {
        public const int PID = 3;
        public long playerId;
        public object proto;

        public void Dispose() { }

        public static void Write(IStream bs, long playerId, byte[] data)
        {
            bs.WriteInt32(PID);
            bs.WriteInt64(playerId);
            bs.WriteBytes(data);
        }

        public void Write(IStream bs)
        {
            bs.WriteInt32(PID);
            bs.WriteInt64(playerId);
            NetHelper.Encode(proto, bs);
        }
        public void Read(IStream bs)
        {
            playerId = (bs.ReadInt64());
            proto = NetHelper.Decode(bs);
        }
    }
}
