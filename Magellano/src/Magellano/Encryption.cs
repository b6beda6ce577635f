using Aldenex.Utilities;

namespace zentaVio
{
    /// <summary>
    /// Encrypts the texts of the clients file and of the options with a pass phrase (StringCipher).
    /// </summary>
    public static class Encryption
    {
        public static string EncryptString(string text, string key) => StringCipher.Encrypt(text, key);

        public static string DecryptString(string text, string key) => StringCipher.Decrypt(text, key);
    }
}
