/*
 * Contracts for the network layer: protocol objects that process themselves, factories and caches
 * that allocate, free, encode and decode them by protocol id, send and receive hooks for a UDP
 * session, a per-connection user token, and the reasons a link closes.
 */
using System;
using System.IO;
using Util;

namespace Net
{
    public interface IProto
    {
        void Process();
    }

    public interface IProtoFactory
    {
        /// <summary>
        /// Alloc by id is paired with Free for the same object.
        /// </summary>
        object Alloc(int pId);
        void Free(object proto);
        object Decode(IStream ms);
        void Encode(object proto, IStream ms);
    }

    public interface IProtoCacheAlloc
    {
        object Alloc(int pId, Type type);
        void Free(int pId, object proto);
    }

    /// <summary>
    /// Marks the receiver of an asynchronous rpc answer.
    /// </summary>
    public interface IRpcResultImpl
    {
    }

    /// <summary>
    /// Marks work handed from the network to the logic thread.
    /// </summary>
    public interface IDispatch
    {
    }

    public interface ISendImpl
    {
        void __Send(byte[] data, int size, object user);
        void __SendTtsOut(object user);
    }

    interface IRecvImpl
    {
        /// <summary>
        /// Called with the session a stream arrived on; the link's close is reported with a
        /// ReasonType.
        /// </summary>
        void __OnReceive(UxpOnUdp session, Stream stream);
        void __OnLinkClose(UxpOnUdp session, ReasonType reason);
    }

    public interface INetUserToken
    {
        long playerId { get; }
        bool valid { get; }
        /// <summary>
        /// The token's playerId is the one bound here.
        /// </summary>
        void BindPlayer(long playerId);
        void Send(byte[] buffer, int offset, int length);
        void Send(BlockStream bs);
        void CloseSafely();
    }

    public enum ReasonType
    {
        Norm,
        Timeout,
        Error,
        ActiveClose,
    }
}
