/*
 * Batches encoded LockStep frames into one pooled 1024-byte buffer. Initialize takes the buffer,
 * writes the PID and a zero count, then appends the first frame. Each later Write appends another
 * frame body and patches the count in place, and buffer together with length gives the bytes built
 * so far. Read parses the same layout back into LockStep objects, and UnInitialize returns the
 * buffer to the pool.
 */
using System;
using Util;
using System.Collections.Generic;

namespace Net
{
    public class LockStepReconnect : AutoRelease, ISerializable
    {
        public const int MAX = 1024;
        public const int PID = 5;
        internal static int SIZEOF_PID = CodeStream.SIZEOF(PID);

        /// <summary>
        /// Step id of the last appended frame, which CompareTo checks against.
        /// </summary>
        int m_end;
        int m_count;
        byte[] m_buffer;
        CodeStream m_os;
        public List<LockStep> steps;

        public int pId
        {
            get
            {
                return PID;
            }
        }
        public byte[] buffer { get { return m_buffer; } }
        public int length { get { return (int)m_os.Position; } }
        public int end { get { return m_end; } }

        public override void UnInitialize()
        {
            if (m_buffer != null) { Util.PoolByteArrayAlloc.Free(m_buffer); m_buffer = null; }
            if (m_os != null) { m_os.Close(); m_os = null; }
            if (steps != null) steps.Clear();
        }

        public void Initialize(int stepId, byte[] buffer, int length)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream(m_buffer = Util.PoolByteArrayAlloc.Alloc(MAX), true);
            m_os = new Util.CodeStream(ms);
            m_count = 0;
            m_os.WriteInt32(PID);
            m_os.WriteInt32(m_count);

            Write(stepId, buffer, length);
        }

        public bool Write(int stepId, byte[] buffer, int length)
        {
            // Appends only while the data fits and fewer than 128 frames result. With 127 frames
            // stored, 127 + 1 < 128 fails and Write returns false, so at most 127 fit.
            if (m_os.Position + length < MAX && m_count + 1 < 128)
            {
                m_end = stepId;
                ++m_count;
                // Skips the frame's leading PID so the batch holds bare LockStep bodies, which is
                // the form LockStep.Read consumes in Read below.
                m_os.Write(buffer, LockStep.SIZEOF_PID, length - LockStep.SIZEOF_PID);
                WriteLen();
                return true;
            }
            return false;
        }

        void WriteLen()
        {
            long pos = m_os.Position;
            m_os.Position = SIZEOF_PID;
            m_os.WriteInt32(m_count);
            m_os.Position = pos;
        }


        public void Write(IStream bs)
        {
            throw new NotSupportedException();
        }

        public void Read(IStream os)
        {
            int s = os.ReadInt32();
            if (steps == null)
            {
                steps = new List<LockStep>();
            }
            for (int i = 0; i < s; ++i)
            {
                LockStep lockstep = NetHelper.factory.Alloc(LockStep.PID) as LockStep;
                lockstep.Read(os);
                steps.Add(lockstep);
            }
        }

        public int CompareTo(int stepId)
        {
            return m_count <= 0 ? -1 : m_end.CompareTo(stepId);
        }
    }
}
