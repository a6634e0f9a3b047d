/*
 * Writes a class object to disk as BinaryFormatter bytes passed through a SimplerAES cipher, and
 * reads it back in reverse: file bytes, decrypt, deserialize. Encrypt replaces the whole file, and
 * Decrypt needs a cipher built with the same key and vector that wrote it.
 */
#pragma warning disable SYSLIB0011 // BinaryFormatter keeps the local save format
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace FenleLio.Data
{
    public class FileSaver
    {
        public static void Encrypt<T>(SimplerAES simplerAES, string path, T bp) where T : class
        {
			// The encrypted bytes are built fully in memory before File.Create truncates the
			// target file.
			byte[] bytes = simplerAES.Encrypt(SerializeToByteArray(bp));;
			FileStream filestream = System.IO.File.Create(path);
            filestream.Write(bytes, 0, bytes.Length);
            filestream.Close();
        }

        public static T Decrypt<T>(SimplerAES simplerAES, string path) where T : class
        {
            // All file bytes are read before decrypting, because Transform works on one whole
            // buffer.
            FileStream filestream = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] decrypted = simplerAES.Decrypt(ReadFully(filestream));
			filestream.Close();
            return Deserialize<T>(decrypted);
        }

        private static byte[] ReadFully(Stream input)
        {
            // Copies in 16 KB chunks until Read returns 0, so a file of any length is read
            // completely.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        static byte[] SerializeToByteArray(object obj)
        {
            // A null object yields null rather than an empty byte array.
            if (obj == null)
            {
                return null;
            }

            BinaryFormatter bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        private static T Deserialize<T>(byte[] byteArray) where T : class
        {
            if (byteArray == null)
            {
                return null;
            }
            using (var memStream = new MemoryStream())
            {
                var binForm = new BinaryFormatter();
                memStream.Write(byteArray, 0, byteArray.Length);
                // Rewinds after writing; without it Deserialize would start at the end of the
                // stream.
                memStream.Seek(0, SeekOrigin.Begin);
                return (T)binForm.Deserialize(memStream);
            }
        }
    }
}
