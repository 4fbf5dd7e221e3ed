using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Pellalix.Common.Utilities;

namespace Pellalix.Common.Security
{
    /// <summary>
    /// A Helper Class used for various cryptography encryption and hashing routines. 
    /// </summary>
    public static class Crypto
    {
        #region Triple-DES Encryption and Decryption Routines
        /// <summary>
        /// THIS KEY MAY NEVER EVER BE CHANGED!!! This key is used by all programs in the entire system and is used for encryption
        /// and decryption of data.
        /// </summary>
        private static string daKey = "YOUR_ENCRYPTION_KEY";

        /// <summary>
        /// Encrypts a string with the triple-des algorithm. Optionally, the value can be hashed prior to encryption.
        /// </summary>
        /// <param name="toEncrypt">The value to encrypt.</param>
        /// <returns>Returns a base64 encoded string of the encrypted value.</returns>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray;
            // A null toEncrypt throws here; unlike Decrypt, there is no pass-through.
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

            // useHashing must match the flag passed to Encrypt. Hashed, the key is the 16-byte MD5
            // digest; unhashed, the raw UTF-8 bytes must be 16 or 24 long or the Key setter
            // throws.
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(daKey));
                hashmd5.Clear();
            }
            else
            {
                keyArray = UTF8Encoding.UTF8.GetBytes(daKey);
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            // ECB takes no IV, so the same input and flag always give the same ciphertext.
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Decrypts a base64 encoded string using the Triple-DES algorithm. Optionally, the hashed version of the key (please see Encrypt for poss. values).
        /// </summary>
        /// <param name="cipherString">The data to decrypt</param>
        /// <returns>The decrypted string. If decryption fails the input string is returned.</returns>
        public static string Decrypt(string cipherString, bool useHashing)
        {
            // Null, empty and whitespace input comes back unchanged, as does anything that is not
            // base64, so plain values pass through.
            if(string.IsNullOrWhiteSpace(cipherString)) { return cipherString; }

            try
            {
                if (!IsBase64String(cipherString))
                {
                    return cipherString;
                }
                byte[] keyArray;
                byte[] toDecryptArray = Convert.FromBase64String(cipherString);

                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(daKey));
                    hashmd5.Clear();
                }
                else
                {
                    keyArray = UTF8Encoding.UTF8.GetBytes(daKey);
                }

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                tdes.Clear();
                return UTF8Encoding.UTF8.GetString(resultArray);
            }
            catch
            {
                // Any failure, such as a wrong key or bad padding, returns the input, so callers
                // cannot tell a failed decryption from plain text.
                return cipherString;
            }
        }

        /// <summary>
        /// Base64 text is a multiple of 4 chars, so "abc" is rejected without decoding. A null s
        /// throws.
        /// </summary>
        private static bool IsBase64String(string s)
        {
            // If the string has a kind of a unusal length, this may not be base64 encoded.
            if (s.Length % 4 != 0)
            {
                return false;
            }

            // Try to build a stream from the base string.
            try
            {
                new MemoryStream(Convert.FromBase64String(s));
            }
            catch
            {
                return false;
            }

            // The string seems to be base64 encoded.
            return true;
        }
        #endregion Triple-DES Encryption and Decryption Routines

        #region AES Encryption and Decryption Route

        /// <summary>
        /// Encrypts a string of data using AES.
        /// </summary>
        /// <param name="input">The data to be encrypted.</param>
        /// <returns>A base64 encoded string representing the encrypted data.</returns>
        public static string Encrypt2(string input)
        {
            string dataToEncrypt = input;

            byte[] toEncryptedArray = UTF8Encoding.UTF8.GetBytes(dataToEncrypt);
            byte[] saltArray = UTF8Encoding.UTF8.GetBytes("YOUR_SALT");
            AesManaged aes = new AesManaged();
            var pbkdf2 = new Rfc2898DeriveBytes("YOUR_PASSWORD",saltArray);
            // For AesManaged this gives a 128-bit block and a 256-bit key.
            aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
            aes.KeySize = aes.LegalKeySizes[0].MaxSize;
            // Key takes the first 32 derived bytes and IV the next 16. GetBytes continues the same
            // stream, so swapping these two calls would change both and make existing ciphertext
            // undecryptable.
            aes.Key = pbkdf2.GetBytes(aes.KeySize / 8);
            aes.IV = pbkdf2.GetBytes(aes.BlockSize / 8);
            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            MemoryStream cipherStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(cipherStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(toEncryptedArray, 0, toEncryptedArray.Length);
            cryptoStream.Flush();
            // Close writes the final padded block, so ToArray must come after it or the output is
            // short.
            cryptoStream.Close();

            return Convert.ToBase64String(cipherStream.ToArray());
        }


        /// <summary>
        /// Decrypts a base64 encoded string of data using AES.
        /// </summary>
        /// <param name="base64Input">The data to be decrypted.</param>
        /// <returns>The decrypted data.</returns>
        public static string Decrypt2(string base64Input)
        {
            // Null input throws inside IsBase64String. With no catch here, base64 that is not
            // valid ciphertext throws instead of returning the input.
            if (!IsBase64String(base64Input)) { return base64Input; }
            byte[] decryptedArray = Convert.FromBase64String(base64Input);

            byte[] saltArray = UTF8Encoding.UTF8.GetBytes("YOUR_SALT");
            AesManaged aes = new AesManaged();
            var pbkdf2 = new Rfc2898DeriveBytes("YOUR_PASSWORD",saltArray);
            aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
            aes.KeySize = aes.LegalKeySizes[0].MaxSize;
            aes.Key = pbkdf2.GetBytes(aes.KeySize / 8);
            aes.IV = pbkdf2.GetBytes(aes.BlockSize / 8);
            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            MemoryStream cipherStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(cipherStream, decryptor, CryptoStreamMode.Write);
            cryptoStream.Write(decryptedArray, 0, decryptedArray.Length);
            cryptoStream.Flush();
            cryptoStream.Close();

            byte[] array = cipherStream.ToArray();
            return UTF8Encoding.UTF8.GetString(array, 0, array.Length);
        }

        #endregion AES Encryption and Decryption Route

        #region Hashing
        /// <summary>
        /// Hashes the toBeHashed + the given salt. THE HASH IS NON-REVERSIBLE! Be warned.
        /// </summary>
        public static string Hash(string toBeHashed, string salt)
        {
            SHA256Managed sha512 = new SHA256Managed();
            byte[] data = UTF8Encoding.UTF8.GetBytes(toBeHashed + salt);
            byte[] temp = sha512.ComputeHash(data);
            
            string toReturn = String.Empty;
            for (int i = 0; i < temp.Length; i++)
            {
                // "X" drops leading zeros, so 0x0A gives "A" and 0xAB gives "AB". The result is 32
                // to 64 chars, and changing the format changes every hash.
                toReturn += temp[i].ToString("X");
            }

            return toReturn;
        }

        /// <summary>
        /// Hashes the toBeHashed (hex) + the given salt. THE HASH IS NON-REVERSIBLE! Be warned.
        /// </summary>
        public static string HashEx(string toBeHashed, string salt)
        {
            SHA256Managed sha512 = new SHA256Managed();
            byte[] data = UTF8Encoding.UTF8.GetBytes(toBeHashed + salt);
            byte[] temp = sha512.ComputeHash(data);

            string toReturn = String.Empty;
            for (int i = 0; i < temp.Length; i++)
            {
                // "X2" keeps two digits per byte: always 64 uppercase hex chars for the 32-byte
                // SHA-256 digest.
                toReturn += temp[i].ToString("X2");
            }

            return toReturn;
        }

        public static string Hash2(string toBeHashed, string salt, int iterations = 20000)
        {
            string toReturn = toBeHashed;
            // Each round hashes the previous hex string plus salt: 2 iterations give
            // HashEx(HashEx(x, s), s). Zero or negative iterations return the input unchanged.
            for (int i = 0; i < iterations; i++)
            {
                toReturn = HashEx(toReturn, salt);
            }
            return toReturn;
        }

        /// <summary>
        /// Returns a Salt that can be used by functions.
        /// </summary>
        public static string GetRandomSalt()
        {
            var prov = new RNGCryptoServiceProvider();
            byte[] saltBytes = new byte[24];
            prov.GetBytes(saltBytes);
            // The text depends on Encoding.Default and may not map back to the same 24 bytes, so
            // keep the returned string, not the bytes.
            return System.Text.Encoding.Default.GetString(saltBytes);
        }

        #endregion Hashing
    }
}
