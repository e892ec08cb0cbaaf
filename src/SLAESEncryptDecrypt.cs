using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace WEBBL
{
    /// <summary>
    /// The client protocol's request encryption: a request is base64(IV + AES-CBC ciphertext of its
    /// UTF-8 text), keyed by the AES_KEY setting (base64) unless a key is given.
    /// </summary>
    public static class SLAESEncryptDecrypt
    {
        public static string Decrypt(string strCipherText, string strKey)
        {
            byte[] arrData = Convert.FromBase64String(strCipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(string.IsNullOrEmpty(strKey) ? ConfigurationManager.AppSettings["AES_KEY"] : strKey);
                byte[] arrIV = new byte[aes.BlockSize / 8];
                Array.Copy(arrData, arrIV, arrIV.Length);
                aes.IV = arrIV;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(arrData, arrIV.Length, arrData.Length - arrIV.Length));
                }
            }
        }
    }
}
