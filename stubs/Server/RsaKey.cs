// Stand-in for the game's web API / queue server (stubs/Server), not the real one: reads the
// email and password the client sends RSA-encrypted.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Server
{
    /// <summary>
    /// The private half of the key the client encrypts with (CryptoProvider.EncryptRsaBase64: RSA,
    /// then Base64). PKCS#1 v1.5 padding is tried first, as the client's RSA class uses it, then
    /// OAEP with SHA-1.
    /// </summary>
    public class RsaKey
    {
        private readonly RSA _rsa;

        private RsaKey(RSA rsa)
        {
            _rsa = rsa;
        }

        /// <summary>
        /// Reads a PEM private key (PKCS#8 or PKCS#1); text around the PEM block is skipped.
        /// </summary>
        public static RsaKey Load(string path)
        {
            var rsa = RSA.Create();
            rsa.ImportFromPem(File.ReadAllText(path));
            return new RsaKey(rsa);
        }

        /// <summary>
        /// False when the value is not Base64 or was not encrypted with this key.
        /// </summary>
        public bool TryDecrypt(string base64, out string text)
        {
            text = null;
            if (string.IsNullOrEmpty(base64))
                return false;

            byte[] encrypted;
            try
            {
                encrypted = Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                return false;
            }

            foreach (var padding in new[] { RSAEncryptionPadding.Pkcs1, RSAEncryptionPadding.OaepSHA1 })
            {
                try
                {
                    text = Encoding.UTF8.GetString(_rsa.Decrypt(encrypted, padding));
                    return true;
                }
                catch (CryptographicException)
                {
                }
            }

            return false;
        }
    }
}
