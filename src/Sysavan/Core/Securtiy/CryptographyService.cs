/*
 * Encrypt derives a fresh key and IV per call from a new salt, so equal inputs give different
 * output. Decrypt reads the salt back from the first 16 bytes and derives the same pair.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Sysavan.Core.Securtiy
{
    // AES-256-CBC (PKCS7); key and IV from PBKDF2-SHA256 of the password with a random 16-byte salt.
    // Wire form: Base64(salt + cipher bytes).
    public class CryptographyService : ICryptographyService
    {
        private const int SaltSize = 16;
        private const int Iterations = 1000;

        public string Decrypt(string cipher, string password)
        {
            var data = Convert.FromBase64String(cipher);
            // Input decoding to fewer than 16 bytes makes AsSpan throw; a wrong password usually
            // fails PKCS7 padding removal with CryptographicException.
            using (var aes = CreateAes(password, data.Take(SaltSize).ToArray()))
            {
                var plain = aes.DecryptCbc(data.AsSpan(SaltSize), aes.IV);
                return Encoding.UTF8.GetString(plain);
            }
        }

        public string Encrypt(string plain, string password)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (var aes = CreateAes(password, salt))
            {
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
                // E.g. a two-byte plain text pads to 16 cipher bytes, which with 16 salt bytes
                // gives 44 Base64 characters.
                return Convert.ToBase64String(salt.Concat(cipher).ToArray());
            }
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            // Of the 48 bytes, the first 32 are the AES-256 key and the last 16 the IV.
            var keyAndIv = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 48);
            var aes = Aes.Create();
            aes.Key = keyAndIv.Take(32).ToArray();
            aes.IV = keyAndIv.Skip(32).ToArray();
            return aes;
        }
    }
}
