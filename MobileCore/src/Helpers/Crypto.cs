using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Mobile.Core.Helpers
{
    /// <summary>
    /// Chiffrement symétrique (AES) d'une chaîne avec une phrase de passe, pour les valeurs
    /// gardées dans les préférences ou un fichier. Le résultat est du Base64 : sel, IV puis texte
    /// chiffré.
    /// </summary>
    public static class Crypto
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        public static string Encrypt(string value, string key)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using var aes = Aes.Create();
            aes.Key = DeriveKey(key, salt);
            aes.GenerateIV();

            var plain = Encoding.UTF8.GetBytes(value);
            var cipher = aes.EncryptCbc(plain, aes.IV);

            var result = new byte[SaltSize + IvSize + cipher.Length];
            salt.CopyTo(result, 0);
            aes.IV.CopyTo(result, SaltSize);
            cipher.CopyTo(result, SaltSize + IvSize);
            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Null si la valeur n'a pas été chiffrée avec cette clé ou n'est pas lisible.
        /// </summary>
        public static string Decrypt(string value, string key)
        {
            try
            {
                var data = Convert.FromBase64String(value);
                if (data.Length <= SaltSize + IvSize)
                    return null;

                using var aes = Aes.Create();
                aes.Key = DeriveKey(key, data.AsSpan(0, SaltSize).ToArray());
                var plain = aes.DecryptCbc(data.AsSpan(SaltSize + IvSize), data.AsSpan(SaltSize, IvSize));
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return null;
            }
        }

        private static byte[] DeriveKey(string key, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(key, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
        }
    }
}
