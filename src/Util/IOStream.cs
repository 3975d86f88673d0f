/*
 * Typed reads and writes over any Stream. Subclasses decide only how Int32 and Int64 are laid out,
 * and every other value is built from those two plus raw bytes. Booleans take one byte, byte
 * arrays and strings carry an Int32 length prefix in the subclass's layout, and fixed-point values
 * travel as their Int64 inner value. The Stream overrides forward to the base, so this object can
 * be passed to code that expects a Stream.
 */
using System;
using System.IO;
using System.Text;

namespace Util
{
    /// <summary>
    /// Unbuffered wrapper over a base stream: every call goes straight to it, so the base's bytes
    /// and Position are current after each write. Closing the wrapper leaves the base open.
    /// </summary>
    public abstract class IOStream : Stream, IStream
    {
        protected Stream m_base;

        protected IOStream(Stream baseStream)
        {
            m_base = baseStream;
        }

        public abstract int ReadInt32();
        public abstract void WriteInt32(int v);
        public abstract long ReadInt64();
        public abstract void WriteInt64(long v);

        /// <summary>
        /// Any nonzero byte reads as true, while WriteBoolean only ever writes 1 or 0.
        /// </summary>
        public bool ReadBoolean()
        {
            return ReadUByte() != 0;
        }

        public void WriteBoolean(bool v)
        {
            m_base.WriteByte(v ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// A length of -1 stands for null.
        /// </summary>
        public byte[] ReadBytes()
        {
            int length = ReadInt32();
            // Every negative length reads as null, not just -1; a length of 0 gives an empty
            // array, which is not the same as null.
            if (length < 0) return null;
            byte[] buffer = new byte[length];
            ReadFully(buffer, 0, length);
            return buffer;
        }

        public void WriteBytes(byte[] v)
        {
            if (v == null) WriteInt32(-1);
            else WriteBytes(v, 0, v.Length);
        }

        public void WriteBytes(byte[] v, int offset, int count)
        {
            // The prefix is count, not v.Length, so a slice reads back as an array of exactly
            // count bytes.
            WriteInt32(count);
            m_base.Write(v, offset, count);
        }

        public string ReadString()
        {
            byte[] bytes = ReadBytes();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public void WriteString(string v)
        {
            // The prefix counts UTF-8 bytes, not characters: "é" is written as length 2 followed
            // by two bytes.
            WriteBytes(v == null ? null : Encoding.UTF8.GetBytes(v));
        }

        public FEFixed ReadFixed()
        {
            return FEFixed.InnerNew(ReadInt64());
        }

        public void WriteFixed(FEFixed v)
        {
            WriteInt64(v.Inner());
        }

        protected byte ReadUByte()
        {
            int b = m_base.ReadByte();
            // ReadByte returns -1 at the end, and throwing here keeps truncated input from reading
            // as byte 255.
            if (b < 0) throw new EndOfStreamException();
            return (byte)b;
        }

        protected void ReadFully(byte[] buffer, int offset, int count)
        {
            // Read may return fewer bytes than asked, so this loops until all count bytes are in;
            // a return of 0 means the base ended early.
            while (count > 0)
            {
                int n = m_base.Read(buffer, offset, count);
                if (n <= 0) throw new EndOfStreamException();
                offset += n;
                count -= n;
            }
        }

        public override bool CanRead { get { return m_base.CanRead; } }
        public override bool CanSeek { get { return m_base.CanSeek; } }
        public override bool CanWrite { get { return m_base.CanWrite; } }
        public override long Length { get { return m_base.Length; } }
        public override long Position { get { return m_base.Position; } set { m_base.Position = value; } }
        public override void Flush() { m_base.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return m_base.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return m_base.Seek(offset, origin); }
        public override void Write(byte[] buffer, int offset, int count) { m_base.Write(buffer, offset, count); }

        /// <summary>
        /// Shrinking to zero also rewinds, as MemoryStream does, so a cleared stream writes from
        /// the start.
        /// </summary>
        public override void SetLength(long length)
        {
            m_base.SetLength(length);
            // Any shrink below the current position clamps it, so position 10 after SetLength(4)
            // becomes 4.
            if (m_base.Position > length) m_base.Position = length;
        }
    }
}
