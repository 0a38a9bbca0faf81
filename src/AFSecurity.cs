using System;
using System.Security.Cryptography;
using System.Text;

namespace AFSecurity
{
    /// <summary>
    /// Password encoding behind security.encrypt/decrypt: AES with a fixed key and IV, so the same
    /// text always gives the same base64 cipher text and stored values can be compared and decoded.
    /// </summary>
    public static class Security
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("AFSecurity.Security.Key"));
        private static readonly byte[] IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("AFSecurity.Security.IV"));

        public static string MaxBloxEncrypt(string plainText)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(Transform(data, true));
        }

        public static string MaxBloxDecrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(Transform(data, false));
        }

        private static byte[] Transform(byte[] data, bool encrypt)
        {
            Aes aes = Aes.Create();
            ICryptoTransform transform = encrypt ? aes.CreateEncryptor(Key, IV) : aes.CreateDecryptor(Key, IV);
            byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
            transform.Dispose();
            aes.Dispose();
            return result;
        }
    }
}
