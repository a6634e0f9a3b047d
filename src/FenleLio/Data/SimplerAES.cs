/*
 * Wraps a RijndaelManaged cipher whose encryptor and decryptor are created once from the given key
 * and vector, then reused for every call. The string overloads encode text as UTF-8 and the
 * ciphertext as Base64. The byte overloads run the buffer through a CryptoStream.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace FenleLio.Data
{
    public class SimplerAES
    {
        private ICryptoTransform encryptor;
        private ICryptoTransform decryptor;
        private UTF8Encoding encoder;

        public SimplerAES(byte[] key, byte[] vector)
        {
            RijndaelManaged rm = new RijndaelManaged();
            encryptor = rm.CreateEncryptor(key, vector);
            decryptor = rm.CreateDecryptor(key, vector);
            encoder = new UTF8Encoding();
        }

        public string Encrypt(string unencrypted)
        {
            return Convert.ToBase64String(Encrypt(encoder.GetBytes(unencrypted)));
        }

        public string Decrypt(string encrypted)
        {
            return encoder.GetString(Decrypt(Convert.FromBase64String(encrypted)));
        }

        public byte[] Encrypt(byte[] buffer)
        {
            return Transform(buffer, encryptor);
        }

        public byte[] Decrypt(byte[] buffer)
        {
            return Transform(buffer, decryptor);
        }

        /// <summary>
        /// Disposing the CryptoStream at the end of the using block flushes the final padded block
        /// into stream. ToArray must therefore come after the block, or the last bytes would be
        /// missing.
        /// </summary>
        protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
        {
            MemoryStream stream = new MemoryStream();
            using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
            {
                cs.Write(buffer, 0, buffer.Length);
            }
            return stream.ToArray();
        }
    }
}
