// Stand-in for the phone's data protection (System.Security.Cryptography.ProtectedData): data is encrypted with
// AES-256 (CBC) under a key of the phone's, kept in the app's data folder, and authenticated with HMAC-SHA256;
// the optional entropy goes into the key. Data protected on one phone cannot be read on another.
using System.IO;

namespace System.Security.Cryptography
{
    public static class ProtectedData
    {
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            if (userData == null) throw new ArgumentNullException("userData");
            Keys(optionalEntropy, out var encryption, out var signing);
            using (var aes = Aes.Create())
            {
                aes.Key = encryption;
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(userData, aes.IV);
                var body = new byte[16 + cipher.Length];
                aes.IV.CopyTo(body, 0);
                cipher.CopyTo(body, 16);
                var mac = HMACSHA256.HashData(signing, body);
                var result = new byte[body.Length + mac.Length];
                body.CopyTo(result, 0);
                mac.CopyTo(result, body.Length);
                return result;
            }
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            if (encryptedData == null) throw new ArgumentNullException("encryptedData");
            if (encryptedData.Length < 16 + 16 + 32) throw new CryptographicException("The data is not protected data");
            Keys(optionalEntropy, out var encryption, out var signing);
            var body = new ReadOnlySpan<byte>(encryptedData, 0, encryptedData.Length - 32);
            var mac = HMACSHA256.HashData(signing, body);
            if (!CryptographicOperations.FixedTimeEquals(mac, new ReadOnlySpan<byte>(encryptedData, encryptedData.Length - 32, 32)))
                throw new CryptographicException("The data was not protected on this phone or was changed");
            using (var aes = Aes.Create())
            {
                aes.Key = encryption;
                return aes.DecryptCbc(body.Slice(16), body.Slice(0, 16));
            }
        }

        /// <summary>The phone's key (made once, 32 random bytes), split into an encryption and a signing key for this entropy.</summary>
        static void Keys(byte[] entropy, out byte[] encryption, out byte[] signing)
        {
            var folder = StandIn.Device.StorageFolder ?? Path.GetTempPath();
            var path = Path.Combine(folder, "ProtectedData.key");
            byte[] key;
            lock (typeof(ProtectedData))
            {
                if (File.Exists(path)) key = File.ReadAllBytes(path);
                else
                {
                    key = RandomNumberGenerator.GetBytes(32);
                    Directory.CreateDirectory(folder);
                    File.WriteAllBytes(path, key);
                }
            }
            var salt = entropy ?? new byte[0];
            encryption = HKDF.DeriveKey(HashAlgorithmName.SHA256, key, 32, salt, Text.Encoding.ASCII.GetBytes("encrypt"));
            signing = HKDF.DeriveKey(HashAlgorithmName.SHA256, key, 32, salt, Text.Encoding.ASCII.GetBytes("sign"));
        }
    }
}
