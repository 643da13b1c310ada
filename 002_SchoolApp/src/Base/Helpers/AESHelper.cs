/*
 * Encrypts strings with AES in CBC mode and returns Base64 text, and reverses the process. The key
 * is derived once, at type initialization, from fixed passphrase and salt bytes, and every call
 * shares it together with a fixed IV. Encrypting the same text twice therefore yields the same
 * output. The generic overloads wrap JSON serialization around the string methods.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SchoolApp.Base.Helpers
{
    public static class AESHelper
    {
        private static readonly byte[] InitialVectorBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
        private static readonly byte[] SaltBytes = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
        /// <summary>
        /// The derivation yields 32 bytes, so CreateEncryptor runs AES with a 256-bit key.
        /// </summary>
        private static readonly byte[] KeyBytes = new PasswordDeriveBytes("PASSWORD_PLACEHOLDER", SaltBytes, "SHA1", 2).GetBytes(32);

        public static string Encrypt(string payload)
        {
            // A null payload throws ArgumentNullException here.
            var payloadBytes = Encoding.UTF8.GetBytes(payload);
            using (var aesManaged = new AesManaged { Mode = CipherMode.CBC })
            {
                using (var encryptor = aesManaged.CreateEncryptor(KeyBytes, InitialVectorBytes))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(payloadBytes, 0, payloadBytes.Length);
                            // FlushFinalBlock pads and writes the final block; reading
                            // memoryStream before it would lose that block. A 5-byte input becomes
                            // one 16-byte block, or 24 Base64 characters.
                            cryptoStream.FlushFinalBlock();
                            return Convert.ToBase64String(memoryStream.ToArray());
                        }
                    }
                }
            }
        }

        public static string Encrypt<T>(T payload) where T : class
        {
            // Newtonsoft writes a null payload as the text null, which Decrypt<T> turns back into
            // null.
            return Encrypt(JsonConvert.SerializeObject(payload));
        }


        public static string Decrypt(string payload)
        {
            // Malformed Base64 throws FormatException before any decryption starts.
            var payloadBytes = Convert.FromBase64String(payload);
            using (var aesManaged = new AesManaged { Mode = CipherMode.CBC })
            {
                using (var decryptor = aesManaged.CreateDecryptor(KeyBytes, InitialVectorBytes))
                {
                    using (var memoryStream = new MemoryStream(payloadBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Padding only adds bytes, so the ciphertext length bounds the
                            // plaintext; decrypedCount gives the real length.
                            var decrytedBytes = new byte[payloadBytes.Length];
                            var decrypedCount = cryptoStream.Read(decrytedBytes, 0, decrytedBytes.Length);
                            return Encoding.UTF8.GetString(decrytedBytes, 0, decrypedCount);
                        }
                    }
                }
            }
        }

        public static T Decrypt<T>(string payload) where T : class
        {
            return JsonConvert.DeserializeObject<T>(Decrypt(payload));
        }
    }
}
