/*
 * Encrypts strings and JSON-serialized objects with AES in CBC mode to Base64 text, and decrypts
 * them back. The key and IV are static bytes computed once, when the class is first used, so every
 * Encrypt and Decrypt call shares them. Any text from Encrypt therefore decrypts with Decrypt in
 * the same app. The generic overloads wrap the string versions with Newtonsoft.Json serialization.
 */
using Newtonsoft.Json;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SchoolApp.Base.Helpers
{
    public static class AESHelper
    {
        private static byte[] InitialVectorBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
        private static byte[] SaltBytes = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
        /// <summary>
        /// Static field initializers run in textual order, so SaltBytes is already set here.
        /// PasswordDeriveBytes with SHA1 and 2 iterations is asked for 32 bytes, so AES uses a
        /// 256-bit key.
        /// </summary>
        private static byte[] KeyBytes = new PasswordDeriveBytes("KEY_PLACEHOLDER", SaltBytes, "SHA1", 2).GetBytes(32);
        public static string Encrypt(string payload)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(payload);
            using (var aesManaged = new AesManaged() { Mode = CipherMode.CBC })
            {
                using (var encryptor = aesManaged.CreateEncryptor(KeyBytes, InitialVectorBytes))
                using (var memoryStream = new MemoryStream())
                using (var stream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    stream.Write(bytes, 0, bytes.Length);
                    // FlushFinalBlock writes the last padded block, so the memory stream must be
                    // read after it and not before.
                    stream.FlushFinalBlock();

                    var encrypted = memoryStream.ToArray();
                    return System.Convert.ToBase64String(encrypted);
                }
            }
        }

        public static string Encrypt<T>(T payload)
            where T : class
        {
            string text = JsonConvert.SerializeObject(payload);
            return Encrypt(text);
        }

        public static string Decrypt(string payload)
        {
            // Text that is not valid Base64 throws a FormatException here, before any decryption
            // starts.
            var encrypted = System.Convert.FromBase64String(payload);
            using (var aesManaged = new AesManaged() { Mode = CipherMode.CBC })
            {
                using (var decryptor = aesManaged.CreateDecryptor(KeyBytes, InitialVectorBytes))
                using (var memoryStream = new MemoryStream(encrypted))
                using (var stream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    // AES padding only adds bytes, so the ciphertext length is enough room for the
                    // plaintext. The loop keeps reading because one Read may return fewer bytes
                    // than asked, and length ends as the real plaintext size.
                    var unencrypted = new byte[encrypted.Length];
                    var length = 0;
                    int read;
                    while ((read = stream.Read(unencrypted, length, unencrypted.Length - length)) > 0)
                        length += read;
                    return Encoding.UTF8.GetString(unencrypted, 0, length);
                }
            }
        }

        public static T Decrypt<T>(string payload)
            where T : class
        {
            string text = Decrypt(payload);
            return JsonConvert.DeserializeObject<T>(text);
        }
    }
}
