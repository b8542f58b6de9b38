using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Decrypts what was encrypted for the holder of an RSA key pair: Base64 of the RSA (OAEP) encrypted AES key and IV
    /// (32 + 16 bytes, one RSA block) followed by the AES-256-CBC encrypted UTF-8 text.
    /// </summary>
    public static class Encryption
    {
        private const int AesKeyLength = 32;
        private const int AesIvLength = 16;

        /// <param name="privateKey">The RSA private key as XML (RSAKeyValue).</param>
        /// <exception cref="CryptographicException">The key is no RSA private key or the text was not encrypted for it.</exception>
        /// <exception cref="FormatException">The text is no Base64.</exception>
        public static string Decrypt(string privateKey, string encryptedText)
        {
            byte[] data = Convert.FromBase64String(encryptedText ?? string.Empty);
            using (var rsa = new RSACryptoServiceProvider())
            {
                try
                {
                    rsa.FromXmlString(privateKey);
                }
                catch (System.Xml.XmlException exception)
                {
                    throw new CryptographicException("Der Schlüssel ist kein RSA-Schlüssel.", exception);
                }

                int blockLength = rsa.KeySize / 8;
                if (data.Length <= blockLength)
                {
                    throw new CryptographicException("Der Text ist zu kurz.");
                }

                byte[] keyBlock = new byte[blockLength];
                Array.Copy(data, keyBlock, blockLength);
                byte[] keyAndIv = rsa.Decrypt(keyBlock, true);
                if (keyAndIv.Length != AesKeyLength + AesIvLength)
                {
                    throw new CryptographicException("Der Text enthält keinen gültigen Schlüssel.");
                }

                using (var aes = Aes.Create())
                {
                    aes.Key = Slice(keyAndIv, 0, AesKeyLength);
                    aes.IV = Slice(keyAndIv, AesKeyLength, AesIvLength);
                    using (var decryptor = aes.CreateDecryptor())
                    using (var stream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(data, blockLength, data.Length - blockLength);
                        }

                        return Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
            }
        }

        private static byte[] Slice(byte[] bytes, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(bytes, start, part, 0, length);
            return part;
        }
    }
}
