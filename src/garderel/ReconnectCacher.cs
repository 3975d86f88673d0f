/*
 * Records every non-empty lockstep frame so a reconnecting client can be sent what it missed.
 * Cache encodes each frame into one shared buffer and appends it to the current LockStepReconnect
 * block. When that block refuses the frame, it opens a new pooled block. Reconnect sends the
 * blocks after the client's last step, then re-sends the last encoded frame marked for resync.
 * Initialize must run before Cache, and UnInitialize returns the buffer and blocks to their pools.
 */
using garderel.cfg;
using garderel.tab;
using Net;
using System;
using System.Collections.Generic;
using System.IO;
using Util;

// LockStep方案ss2的特殊做法
// 服务器需要记录每一帧的操作，断线的客户端要resync的时候，服务器需要重录过去的数据发送给客户端
namespace garderel
{
    public class ReconnectCacher
    {
        private List<LockStepReconnect> rcachers = new List<LockStepReconnect>();
        private LockStepReconnect reconnecting;

        private byte[] m_buffer;
        private CodeStream m_os;

        public byte[] buffer { get { return m_buffer; } }
        public int Position { get { return (int)m_os.Position; } }

        public void Initialize()
        {
            m_buffer = PoolByteArrayAlloc.Alloc(1024);
            m_os = new CodeStream(new MemoryStream(m_buffer));
        }

        public void UnInitialize()
        {
            if (m_buffer != null)
            {
                PoolByteArrayAlloc.Free(m_buffer);
                m_buffer = null;
            }

            if (m_os != null)
            {
                m_os.Close();
                m_os = null;
            }

            for (var i = 0; i < rcachers.Count; ++i)
                NetHelper.factory.Free(rcachers[i]);
            rcachers.Clear();
            reconnecting = null;
        }

        public void VideoSave(IStream os)
        {
            // The block count comes first, then each block's used bytes only.
            os.WriteInt32(rcachers.Count);
            for (var c = 0; c < rcachers.Count; ++c)
            {
                var r = rcachers[c];
                os.WriteBytes(r.buffer, 0, r.length);
            }
        }

        public void Cache(LockStep step)
        {
            // The frame is encoded even when it is empty, so after any Cache call m_buffer holds
            // the last frame given to it, which Reconnect decodes again.
            m_os.SetLength(0);
            step.Write(m_os);

            if (step.steps.Count <= 0)
                return;

            // 缓存
            if (reconnecting != null && reconnecting.Write(step.stepId, m_buffer, (int)m_os.Position))
                return;

            rcachers.Add(reconnecting = (LockStepReconnect)NetHelper.factory.Alloc(5));
            reconnecting.Initialize(step.stepId, m_buffer, (int)m_os.Position);
        }

        public void Reconnect(IPlayer agent, int reconnectStepId)
        {
            var beginIdx = 0;
            if (reconnectStepId > 0)
                beginIdx = FEMath.BinaryFirstGreater(rcachers, s => s.CompareTo(reconnectStepId));
            // When the search finds no block, a positive step id means nothing is replayed; a step
            // id of zero or less replays every block.
            if (beginIdx < 0)
                beginIdx = reconnectStepId > 0 ? rcachers.Count : 0;

            var room = (agent as IFEPlayer).room;
            for (var i = beginIdx; i < rcachers.Count; ++i)
            { var r = rcachers[i]; room.helper.Send(agent.pdp.player.Id, r.buffer, 0, r.length); }

            if (room.stepId > 0) // 如果房间已经开始游戏了，直接强制重连
            {
                m_os.Seek(0, SeekOrigin.Begin); // 和Resync之间是连贯，当前是mem空间重复使用，同一个m_buffer要送出去
                // The last cached frame is decoded from the start of m_buffer and re-encoded with
                // _tagResync set, reusing the same memory for the send.
                var s = NetHelper.Decode(m_os) as LockStep;
                s._tagResync = true;

                m_os.SetLength(0);
                s.Write(m_os);
                room.helper.Send(agent.pdp.player.Id, m_buffer, 0, (int)m_os.Position);
            }
        }
    }
}
