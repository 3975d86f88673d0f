/*
 * Gives network actions for a player: kicking out, sending a stream or a byte range, routing a
 * proto and creating a proto object.
 */
using Net;
using Util;

namespace garderel
{
    public interface IHelper
    {
        void Kickout(long playerId);

        void Send(long playerId, BlockStream bs);

        void Send(long playerId, byte[] buffer, int offset, int length);

        void Route2(object proto);

        IProto CreateImpl(long playerId, object proto);
    }
}
