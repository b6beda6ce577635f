/*
 * Encrypts and decrypts strings with RijndaelManaged in CBC mode. The key is derived from a
 * passphrase with PasswordDeriveBytes and no salt, and the IV is fixed. Encrypt turns UTF-8 text
 * into Base64 ciphertext. Decrypt reverses it and needs the same passphrase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Aldenex.Utilities
{
   public static class StringCipher
   {
      /// <summary>
      /// The 16 ASCII bytes match RijndaelManaged's default 128-bit block, the length CBC requires
      /// for an IV.
      /// </summary>
      private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("tu89geji340t89u2");

      // This constant is used to determine the keysize of the encryption algorithm.
      private const int keysize = 256;

        /// <summary>
        /// Cifra la stringa in chiaro.
        /// </summary>
        /// <param name="plainText">Stringa in chiaro da cifrare.</param>
        /// <param name="passPhrase">Password di cifratura.</param>
        /// <returns>Stringa cifrata.</returns>
        public static string Encrypt(string plainText, string passPhrase)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            var password = new System.Security.Cryptography.PasswordDeriveBytes(passPhrase, null);
            // keysize 256 divided by 8 requests a 32-byte key.
            var keyBytes = password.GetBytes(keysize / 8);
            using (var symmetricKey = new System.Security.Cryptography.RijndaelManaged())
            {
                symmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC;
                using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                {
                    using (var memoryStream = new System.IO.MemoryStream())
                    {
                        using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Padding and the last block are written only here, so reading
                            // memoryStream before this call would lose the tail.
                            cryptoStream.FlushFinalBlock();
                            var cipherTextBytes = memoryStream.ToArray();
                            return Convert.ToBase64String(cipherTextBytes);
                        }
                    }
                }
            }
        }

      /// <summary>
      /// Decifra la stringa cifrata.
      /// </summary>
      /// <param name="cipherText">Stringa cifrata da decifrare.</param>
      /// <param name="passPhrase">Password di cifratura.</param>
      /// <returns>Stringa in chiaro.</returns>
      public static string Decrypt(string cipherText, string passPhrase)
      {
         // Invalid Base64 throws a FormatException before any decryption starts.
         var cipherTextBytes = Convert.FromBase64String(cipherText);
         var password = new System.Security.Cryptography.PasswordDeriveBytes(passPhrase, null);
         var keyBytes = password.GetBytes(keysize / 8);
         using (var symmetricKey = new System.Security.Cryptography.RijndaelManaged())
         {
            symmetricKey.Mode = System.Security.Cryptography.CipherMode.CBC;
            using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
            {
               using (var memoryStream = new System.IO.MemoryStream(cipherTextBytes))
               {
                  using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                  {
                     // The plaintext is never longer than the padded ciphertext, so a buffer of
                     // the ciphertext's length is large enough.
                     var plainTextBytes = new byte[cipherTextBytes.Length];
                     var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                     // Decodes only the count of bytes Read reports, not the whole buffer.
                     return System.Text.Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                  }
               }
            }
         }
      }
   }
}
