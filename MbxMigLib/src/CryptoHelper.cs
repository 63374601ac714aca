using System;
using System.Security.Cryptography;
using System.Text;

namespace MbxMigLib
{
    /// <summary>
    /// Encrypts the passwords kept in the registry. The settings program encrypts each password
    /// keyed by its account name and the service decrypts it with the same name. AES, with key and
    /// IV derived from the key text; the result is Base64.
    /// </summary>
    public static class CryptoHelper
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("MbxMigLib.CryptoHelper");

        public static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, salt, 1000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }
            return aes;
        }
    }
}
