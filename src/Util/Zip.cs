/*
 * Compression helpers built on SharpZipLib's Inflater and Deflater streams that write into a
 * caller-supplied buffer. The NotSafe variants share one static 4 MB scratch array, so each result
 * holds only until the next such call and the calls cannot overlap. The X variants copy the result
 * into a new array of exactly the produced length.
 */
using System.IO;
using System;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace Util {
    public class Zip {
        public static readonly byte[] dangers_4M = new byte[(1024 * 1024 * 4)];
		public static int InflateNotSafe(ZipInputStream zip) {
			return Inflate(zip, dangers_4M);
		}
		public static int InflateNotSafe(byte[] src, int offset, int length) {
			return Inflate(src, offset, length, dangers_4M);
		}
		public static int Inflate(InflaterInputStream zip, byte[] dst) {
			int offset = 0;
			while (true) {
				// Reads repeatedly into the remaining space and stops when a read returns nothing
				// or no more input is available. It throws OutOfMemoryException if the buffer
				// fills while data remains.
				int read = zip.Read(dst, offset, dst.Length - offset);
				offset += read;
				if (read > 0 && zip.Available > 0) {
					if (offset >= dst.Length)
						throw new OutOfMemoryException();
				} else {
					break;
				}
			}
			return offset;
		}
		public static int Inflate(byte[] src, int offset, int length, byte[] dst) {
			using (var tmp = new InflaterInputStream(new MemoryStream(src, offset, length))) {
				return Inflate(tmp, dst);
			}
		}
		public static int DeflateNotSafe(byte[] src, int offset, int length) {
			return Deflate(src, offset, length, dangers_4M);
		}
		/// <summary>
		/// Compresses at the best level straight into dst through a MemoryStream wrapped around it,
		/// and returns the stream position after Finish. That stream cannot grow, so output larger
		/// than dst throws.
		/// </summary>
		public static int Deflate(byte[] src, int offset, int length, byte[] dst) {
			int written = 0;
		    MemoryStream dump = new MemoryStream(dst);
            using (var zip = new DeflaterOutputStream(dump, new Deflater(Deflater.BEST_COMPRESSION))) {
        	    zip.Write(src, offset, length);
    	        zip.Finish();
	            written = (int)dump.Position;
            }
			return written;
		}

		public static byte[] XInflateNotSafe(InflaterInputStream zip) {
			int inflatedLength = Inflate(zip, dangers_4M);
			byte[] buffer = new byte[inflatedLength];
			Buffer.BlockCopy(dangers_4M, 0, buffer, 0, inflatedLength);
			return buffer;
		}

		public static byte[] XInflateNotSafe(byte[] src, int offset, int length) {
			int inflatedLength = Inflate(src, offset, length, dangers_4M);
			byte[] buffer = new byte[inflatedLength];
			Buffer.BlockCopy(dangers_4M, 0, buffer, 0, inflatedLength);
			return buffer;
		}

		public static byte[] XDeflateNotSafe(byte[] src, int offset, int length) {
			int inflatedLength = Deflate(src, offset, length, dangers_4M);
			byte[] buffer = new byte[inflatedLength];
			Buffer.BlockCopy(dangers_4M, 0, buffer, 0, inflatedLength);
			return buffer;
		}
    }
}
