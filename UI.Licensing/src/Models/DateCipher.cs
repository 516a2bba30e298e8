/*
 * Decrypts an AES-encrypted timestamp. A 16-byte key is derived from a build number string and
 * used with the fixed IV, and the first eight decrypted bytes are read back as a DateTime binary
 * value. Only decryption is provided here.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GARSALIA.Logging;

namespace UI.Licensing.Models
{
    public static class DateCipher
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(DateCipher));

        static readonly byte[] InitVector = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

        /// <summary>
        /// Pads the build number with 100 'a' characters and UTF-8 encodes the first 16, so short
        /// or empty build numbers still give a 16-byte key; for example "1234" becomes "1234"
        /// followed by twelve 'a's. Non-ASCII characters among the first 16 encode to more than one
        /// byte each, which changes the key size.
        /// </summary>
        static byte[] GetKey(string buildNumber)
        {
            var chars = new StringBuilder(buildNumber).Append('a', 100).ToString().ToCharArray();
            var key = Encoding.UTF8.GetBytes(chars, 0, 16);
            return key;
        }

        public static DateTime DecryptDate(byte[] encryptedValue, string buildNumber)
        {
            long date1;

            using (var aesAlgorithm = new AesCryptoServiceProvider {
                Padding = PaddingMode.PKCS7 })
            {
                var key = GetKey(buildNumber);

                logger.Debug($"Decrypting {BitConverter.ToString(encryptedValue)} which is {encryptedValue.Length} bytes in length, using buildNumber {buildNumber}");
                logger.Debug($"Decryption key is {key.Length} bytes in length.");

                aesAlgorithm.Key = key;
                aesAlgorithm.IV = InitVector;

                // Create a decryptor to perform the stream transform.
                var decryptor = aesAlgorithm.CreateDecryptor(aesAlgorithm.Key, aesAlgorithm.IV);

                // Create the streams used for decryption.
                using (var msDecrypt = new MemoryStream(encryptedValue))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var reader = new BinaryReader(csDecrypt))
                        {
                            // BinaryReader reads the eight bytes little-endian; plaintext shorter
                            // than eight bytes throws when the stream runs out.
                            date1 = reader.ReadInt64();
                            logger.Debug($"Decrypted date as a long is {date1}");
                        }
                    }
                }
            }

            // FromBinary restores both the ticks and the Kind encoded in the 64-bit value.
            var decryptedDate = DateTime.FromBinary(date1);

            logger.Debug($"Decrypted date after converting from binary is {decryptedDate}");

            return decryptedDate;
        }
    }
}
