using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace CalmeRex.PathLab.DAL
{
    public class Encryptor
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("CalmeRex.PathLab");

        /// <summary>
        /// Encrypts a text with AES under the key in appSettings EncryptionKey. The same text gives the same result.
        /// </summary>
        public string Encrypt(string text)
        {
            // The key and IV both come from the EncryptionKey setting and the fixed salt. Swapping
            // the two GetBytes calls or changing either input changes every ciphertext.
            using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(ConfigurationManager.AppSettings["EncryptionKey"], Salt))
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyBytes.GetBytes(32);
                aes.IV = keyBytes.GetBytes(16);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    // The text is UTF-16 encoded, so decryption must decode with Encoding.Unicode.
                    // A null text throws.
                    byte[] bytes = Encoding.Unicode.GetBytes(text);
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
        }
    }
}
