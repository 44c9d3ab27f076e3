/*
 * Wraps a BouncyCastle RSA engine keyed from a PEM string, converting text through UTF-8 and
 * Base64 with PKCS#1 padding. The shared Instance is built from the embedded public key. Each call
 * makes a fresh padding wrapper over the one engine.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;
namespace FensaLia
{

    public class RSA
    {
        public static readonly RSA Instance = new RSA(@"
-----BEGIN PUBLIC KEY-----
MIGeMA0GCSqGSIb3DQEBAQUAA4GMADCBiAKBgGe7TVblN3gPJd/Xxx/4sHMtbKYp
VcrcZH4T0faSslil848vWcGAD/+ah4ayR+L+uCOz1PKGVTFCvEE1jt32k0ie9+kN
8XkVCG3lyyqZfj9XHiOp4kmV1xbmt56PXOoZP+/oRNzWVeAXX7GzfryYbKMy03n4
3/UQ81FFbcO2OR2ZAgMBAAE=
-----END PUBLIC KEY-----
");

        private readonly RsaEngine engine;
        private readonly AsymmetricKeyParameter key;

        public RSA(string privPem)
        {
            key = (AsymmetricKeyParameter) new PemReader(new StringReader(privPem.Trim())).ReadObject();

            engine = new RsaEngine();
            engine.Init(true, key);
        }

        public string Decrypt(string str)
        {
            // Null or empty input yields an empty string rather than an exception.
            if(string.IsNullOrEmpty(str)) return "";
            var bytes = Convert.FromBase64String(str);

            var engine2 = new Pkcs1Encoding(engine);
            engine2.Init(false, key);

            // Only one block is processed, so the data must fit the key's modulus after padding.
            // Longer input makes ProcessBlock throw.
            var decrypted = engine2.ProcessBlock(bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(decrypted);
        }

        public string Encrypt(string str)
        {
            if(string.IsNullOrEmpty(str)) return "";
            var bytes = Encoding.UTF8.GetBytes(str);

            // This Init call re-initializes the shared engine for the encrypt direction.
            var engine2 = new Pkcs1Encoding(engine);
            engine2.Init(true, key);

            var encrypted = engine2.ProcessBlock(bytes, 0, bytes.Length);
            return Convert.ToBase64String(encrypted);
        }

    }


}
