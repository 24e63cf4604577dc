/*
 * Encrypts strings with AES under a 256-bit key that PBKDF2 (Rfc2898DeriveBytes, 1000 iterations)
 * derives from the passphrase and a random 16-byte salt. Encrypt writes salt, IV and ciphertext
 * into one buffer; Decrypt splits that buffer at the same offsets and derives the same key from
 * the stored salt. Both sides therefore depend on SaltSize and the IV length being the same.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UtilityUC
{
    /// <summary>
    /// Симметричное шифрование строк (AES), ключ выводится из парольной фразы.
    /// Результат - Base64 от соли, вектора и шифротекста.
    /// </summary>
    public static class StringCipherUtility
    {
        private const int SaltSize = 16;
        private const int Iterations = 1000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] salt = new byte[SaltSize];
            // A fresh salt per call gives a different key and output even for the same text and
            // passphrase.
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            using (Aes aes = CreateAes(passPhrase, salt))
            {
                aes.GenerateIV();
                using (var stream = new MemoryStream())
                {
                    stream.Write(salt, 0, salt.Length);
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before stream.ToArray so that the last
                    // padded block is flushed into the buffer, which is why ToArray comes after
                    // its using block.
                    using (var crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// С другим ключом бросает CryptographicException
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[SaltSize];
            Array.Copy(all, salt, SaltSize);
            using (Aes aes = CreateAes(passPhrase, salt))
            {
                // The AES block size is 128 bits, so the IV has 16 bytes and the ciphertext starts
                // at byte 32; a 5-byte text pads to one block, 48 bytes in all, which is 64 Base64
                // characters.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = SaltSize + iv.Length;
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, offset, all.Length - offset);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes CreateAes(string passPhrase, byte[] salt)
        {
            Aes aes = Aes.Create();
            // A null passphrase derives the key from an empty one; 32 bytes of key select AES-256.
            using (var key = new Rfc2898DeriveBytes(passPhrase ?? "", salt, Iterations))
            {
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }
    }
}
