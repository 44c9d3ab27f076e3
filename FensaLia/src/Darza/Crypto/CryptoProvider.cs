namespace FensaLia.Darza.Crypto
{
    /// <summary>
    /// Encrypts what the client sends the web API (credentials) with the game's RSA public key,
    /// as base64 text. A start that talks to another server sets Instance to that server's key.
    /// </summary>
    public class CryptoProvider
    {
        public static CryptoProvider Instance = new CryptoProvider(RSA.Instance);

        private readonly RSA _rsa;

        public CryptoProvider(RSA rsa)
        {
            _rsa = rsa;
        }

        /// <summary>
        /// RSA (PKCS#1) encryption of the UTF-8 text, as base64; empty for null or empty text.
        /// </summary>
        public string EncryptRsaBase64(string text)
        {
            return _rsa.Encrypt(text);
        }
    }
}
