using UtilityUC;

namespace PHPCryptography
{
    /// <summary>
    /// Шифрование токена на линии между сервером авторизации и клиентом
    /// </summary>
    public static class StringCipher
    {
        public static string Encrypt(string plainText, string key) => StringCipherUtility.Encrypt(plainText, key);

        public static string Decrypt(string cipherText, string key) => StringCipherUtility.Decrypt(cipherText, key);
    }
}
