/*
 * Encrypts strings to bytes and back with AES-CBC and PKCS7 padding. On every call, both methods
 * derive the same key and IV from Constants.EncryptionPassword and Constants.EncryptionSalt
 * through Rfc2898DeriveBytes, which is what lets DecryptData reverse EncryptData. They share one
 * static provider and overwrite its key, IV and settings at the start of each call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SmartAC.common;

namespace SmartAC.Helper
{
    public static class SecurityHelper
    {
        private static AesCryptoServiceProvider providerAES = new AesCryptoServiceProvider();

        public static byte[] EncryptData(string data)
        {
            byte[] encryptedData = null;

            Rfc2898DeriveBytes hashAES = new Rfc2898DeriveBytes(Constants.EncryptionPassword, Encoding.UTF8.GetBytes(Constants.EncryptionSalt));
            // The first 32 derived bytes form the key and the next 16 the IV. Both methods must
            // request them in this order and these sizes to get matching values.
            providerAES.Key = hashAES.GetBytes(32);
            providerAES.IV = hashAES.GetBytes(16);
            providerAES.Padding = PaddingMode.PKCS7;
            providerAES.Mode = CipherMode.CBC;

            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Null or whitespace-only input writes nothing, so the result is an empty
                    // array.
                    if (data != null && data.Trim() != String.Empty)
                    {
                        ICryptoTransform encryptor = providerAES.CreateEncryptor(providerAES.Key, providerAES.IV);
                        // This using block must close before ToArray, because disposing the writer
                        // flushes the final padded block into memoryStream.
                        using (StreamWriter streamWriter = new StreamWriter(new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)))
                        {
                            streamWriter.Write(data);
                        }
                    }
                    encryptedData = memoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return encryptedData;
        }

        public static string DecryptData(byte[] encyptedData)
        {
            string decryptedData = string.Empty;

            Rfc2898DeriveBytes hashAES = new Rfc2898DeriveBytes(Constants.EncryptionPassword, Encoding.UTF8.GetBytes(Constants.EncryptionSalt));
            providerAES.Key = hashAES.GetBytes(32);
            providerAES.IV = hashAES.GetBytes(16);
            providerAES.Padding = PaddingMode.PKCS7;
            providerAES.Mode = CipherMode.CBC;

            try
            {
                // Null or empty input returns an empty string without decrypting.
                if (encyptedData != null && encyptedData.Length > 0)
                {
                    using (MemoryStream memoryStream = new MemoryStream(encyptedData))
                    {
                        ICryptoTransform decryptor = providerAES.CreateDecryptor(providerAES.Key, providerAES.IV);
                        using (StreamReader streamReader = new StreamReader(new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)))
                        {
                            decryptedData = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return decryptedData;
        }
    }
}
