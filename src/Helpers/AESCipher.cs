/*
 * Turns strings into AES-128 CBC ciphertext and back, using one fixed hex key that
 * HexStringToByteArray converts to bytes. Encrypt puts the IV in front of the ciphertext and
 * returns Base64. Decrypt undoes that layout, reads the decrypted text as XML and returns only its
 * msg element. Both get their cipher from CreateAes, so the key, mode and padding always match.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;


namespace MelnoFen.Helpers
{
    public class AESCipher
    {
        const string key = "4d656c6e6f46656e4465764b65793031";
        const int keySize = 128;

        ///<summary>
        ///Encrypts plain text using AES encryption algorithm.
        ///</summary>
        public static string Encrypt(string plainText)
        {
            var aesEncryptor = CreateAes();

            var toEncrypt = Encoding.UTF8.GetBytes(plainText);

            var encodedValue = aesEncryptor.CreateEncryptor()
                .TransformFinalBlock(toEncrypt, 0, toEncrypt.Length);
            // The output is the 16-byte IV followed by the ciphertext, so Decrypt can split the
            // two without receiving the IV separately.
            var cipherText = new byte[aesEncryptor.IV.Length + encodedValue.Length];

            Array.Copy(aesEncryptor.IV, cipherText, aesEncryptor.IV.Length);
            Array.Copy(encodedValue, 0, cipherText, aesEncryptor.IV.Length, encodedValue.Length);

            return Convert.ToBase64String(cipherText);
        }

        ///<summary>
        ///Decrypts AES encrypted text.
        ///</summary>
        public static string Decrypt(string encryptedText)
        {
            // Base64 never contains spaces, so any space is read as a '+' that URL form decoding
            // turned into a space, and is restored.
            string fixBase64 = encryptedText.Replace(" ", "+");

            var aesEncryptor = CreateAes();

            var encryptedData = Convert.FromBase64String(fixBase64);
            // BlockSize is in bits, so 128 / 8 gives a 16-byte IV; input that decodes to fewer
            // than 16 bytes makes the next length negative and throws.
            var iv = new byte[aesEncryptor.BlockSize / 8];
            var cipherText = new byte[encryptedData.Length - iv.Length];

            Array.Copy(encryptedData, iv, iv.Length);
            Array.Copy(encryptedData, iv.Length, cipherText, 0, cipherText.Length);

            aesEncryptor.IV = iv;
            var decryptedData = aesEncryptor.CreateDecryptor().TransformFinalBlock(cipherText, 0, cipherText.Length);
            var plainText = Encoding.UTF8.GetString(decryptedData);

            // Any text after the last '>' is dropped; with no '>' the substring is empty and Parse
            // throws, and a root with no msg child throws on the return.
            var xml = plainText.Substring(0, plainText.LastIndexOf('>') + 1);

            var root = XElement.Parse(xml);

            return root.Element("msg").Value;
        }

        private static RijndaelManaged CreateAes()
        {
            var aes = new RijndaelManaged();
            aes.BlockSize = keySize;
            aes.KeySize = keySize;
            aes.Key = HexStringToByteArray(key);
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        private static byte[] HexStringToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // Each pair of characters becomes one byte, high digit first: "a3" gives 10 << 4
                // plus 3, which is 163.
                arr[i] = (byte)((HexDigitValue(hex[i << 1]) << 4) + (HexDigitValue(hex[(i << 1) + 1])));
            }

            return arr;
        }

        private static int HexDigitValue(char c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';
            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;
            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;

            throw new Exception("Invalid Hex value");
        }
    }
}
