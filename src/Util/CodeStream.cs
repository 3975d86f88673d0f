using System.IO;

namespace Util
{
    /// <summary>
    /// Compact codec: integers as unsigned 7-bit varints (low group first, high bit = more), so
    /// 0..127 take one byte and negatives take the full width.
    /// </summary>
    public class CodeStream : IOStream
    {
        public CodeStream(Stream baseStream) : base(baseStream) { }

        /// <summary>
        /// Bytes WriteInt32 takes for v.
        /// </summary>
        public static int SIZEOF(int v)
        {
            uint u = (uint)v;
            int size = 1;
            while (u >= 0x80) { u >>= 7; ++size; }
            return size;
        }

        public override int ReadInt32()
        {
            return (int)ReadInt64();
        }

        public override void WriteInt32(int v)
        {
            WriteVarint((uint)v);
        }

        public override long ReadInt64()
        {
            ulong v = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                byte b = ReadUByte();
                v |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0) return (long)v;
            }
            throw new InvalidDataException("varint too long");
        }

        public override void WriteInt64(long v)
        {
            WriteVarint((ulong)v);
        }

        void WriteVarint(ulong u)
        {
            while (u >= 0x80)
            {
                m_base.WriteByte((byte)(u | 0x80));
                u >>= 7;
            }
            m_base.WriteByte((byte)u);
        }
    }
}
