/*
 * Supplies two IEncrypt implementations and MD5 hex helpers. DefaultCrypt returns its input array
 * unchanged. Crypt runs DES with the rgbKey bytes as the key and those same bytes in reverse order
 * as the IV, and returns the input array itself whenever encryption or decryption throws.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Util
{
	//默认加密，用于测试。
    public class DefaultCrypt : IEncrypt
    {
        public byte[] Encrypt(byte[] src)
        {
            return src;
        }

        public byte[] Decrypt(byte[] src)
        {
            return src;
        }
    }

    //加密
    public class Crypt : IEncrypt
    {
        const int DESKEYLEN = 8;

        private byte[] m_keys = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };  //8
        private byte[] m_rgbKey = new byte[] { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 }; //8

        public byte[] rgbKey
        {
            // Rebuilds the IV as the key reversed, so key bytes k0..k7 give IV k7..k0. A key
            // shorter than 8 bytes throws here, and only its first 8 bytes shape the IV.
            set
            {
                m_rgbKey = value;
                m_keys = new byte[DESKEYLEN];
                for (int i = 0; i < DESKEYLEN; i++)
                {
                    m_keys[i] = m_rgbKey[DESKEYLEN - 1 - i];
                }
            }
            get { return m_rgbKey; }
        }

        public Crypt()
        {
        }

        public Crypt(byte[] rgbKey)
        {
            this.rgbKey = rgbKey;
        }

        public byte[] Encrypt(byte[] src)
        {
            try
            {
                byte[] rgbIV = m_keys;
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream mstream = new MemoryStream();
                // DESCryptoServiceProvider defaults to CBC with PKCS7 padding, so the output is
                // padded to the next multiple of 8 bytes: 10 bytes become 16, and 16 become 24.
                CryptoStream cstream = new CryptoStream(mstream, des.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cstream.Write(src, 0, src.Length);
                cstream.FlushFinalBlock();
                cstream.Close();
                return mstream.ToArray();
            }
            catch
            {
                return src;
            }
        }

        public byte[] Decrypt(byte[] src)
        {
            try
            {
                byte[] rgbIV = m_keys;
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                MemoryStream mstream = new MemoryStream();
                CryptoStream cstream = new CryptoStream(mstream, des.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cstream.Write(src, 0, src.Length);
                // A wrong key or damaged input normally makes this padding check fail, and the
                // catch then hands back src unchanged.
                cstream.FlushFinalBlock();
                cstream.Close();
                return mstream.ToArray();
            }
            catch
            {
                return src;
            }
        }

        /// <returns>大端在前</returns>
        public static string GetMD5_32(byte[] bytes, int offset, int length)
        {
            MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();
            byte[] s = m5.ComputeHash(bytes, offset, length);
            var stb = new StringBuilder(32);
            for (int i = 0; i < s.Length; i++)
            {
                // Each of the 16 digest bytes becomes two lowercase hex digits, padded so that
                // 0x0a gives "0a", which makes 32 characters.
                stb.Append(s[i].ToString("x").PadLeft(2, '0'));
            }
            return stb.ToString();
        }

        /// <returns>大端在前</returns>
        public static string GetMD5_32(Stream os)
        {
            MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();
            // Hashes from the stream's current position to its end.
            byte[] s = m5.ComputeHash(os);
            var stb = new StringBuilder(32);
            for (int i = 0; i < s.Length; i++)
            {
                stb.Append(s[i].ToString("x").PadLeft(2, '0'));
            }
            return stb.ToString();
        }

        /// <returns>大端在前</returns>
        public static string GetMd5_16(string ConvertString)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Takes digest bytes 4 through 11 as uppercase hex joined by dashes, which Replace
            // then removes, leaving 16 characters; the bytes hashed depend on Encoding.Default,
            // which varies by platform.
            string t2 = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(ConvertString)), 4, 8);
            t2 = t2.Replace("-", "");
            return t2;
        }
    }
}
