/*
 * Encrypts and decrypts text with DES, turning a UTF-8 string into Base64 ciphertext and back.
 * Both directions build the DES key and IV the same way, by fitting the UTF-8 bytes of the
 * passphrase to the provider's sizes through ResizeBytesArray. Decryption therefore recovers the
 * text only with the same passphrase used to encrypt. Encryption writes through a CryptoStream
 * into memory, and decryption reads through one over the decoded bytes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace EncryptFile
{
    class Encrypt
    {
        #region Encrypt
        /// <summary>
        /// Encrypt String
        /// </summary>
        public static string EncryptString(string str, string key)
        {
            // Encode para UTF8:
            byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(str);
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            // Key and IV come from the same passphrase bytes, and DES uses 8 bytes for each, so
            // the two end up identical.
            cryptoProvider.Key = ResizeBytesArray(keyBytes, cryptoProvider.Key.Length);
            cryptoProvider.IV = ResizeBytesArray(keyBytes, cryptoProvider.IV.Length);
            MemoryStream ms = new MemoryStream();
            ICryptoTransform ct = cryptoProvider.CreateEncryptor();
            CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
            cs.Write(textBytes, 0, textBytes.Length);
            // Writes the final padded block; without it, ToArray below would miss the last block
            // of ciphertext.
            cs.FlushFinalBlock();
            byte[] result = ms.ToArray();
            cs.Close();
            ms.Close();
            return Convert.ToBase64String(result);
        }
        #endregion

        #region Decrypt
        /// <summary>
        /// Decrypt String
        /// </summary>
        public static string DecryptString(string str, string key)
        {
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            cryptoProvider.Key = ResizeBytesArray(keyBytes, cryptoProvider.Key.Length);
            cryptoProvider.IV = ResizeBytesArray(keyBytes, cryptoProvider.IV.Length);
            // Throws FormatException if the input is not valid Base64.
            byte[] encryptedBytes = Convert.FromBase64String(str);
            MemoryStream ms = new MemoryStream(encryptedBytes);
            ICryptoTransform ct = cryptoProvider.CreateDecryptor();
            CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cs, Encoding.UTF8);
            string result = sr.ReadToEnd();
            sr.Close();
            cs.Close();
            ms.Close();
            return result;
        }
        #endregion

        #region ResizeBytesArray
        /// <summary>
        /// If needed, XOR the bytes to fit the desired size.
        /// </summary>
        /// <param name="bytes">The byte array to be fit.</param>
        /// <param name="newSize">The new size of the byte array.</param>
        private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            byte[] newBytes = new byte[newSize];
            // A key no longer than the target is copied and the remaining bytes stay zero; a
            // longer one is folded in by XOR.
            if (bytes.Length <= newSize)
                for (int i = 0; i < bytes.Length; i++)
                    newBytes[i] = bytes[i];
            else
            {
                int j = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Wraps j back to 0, so a 10-byte key over 8 slots XORs bytes 8 and 9 into
                    // slots 0 and 1.
                    newBytes[j++] ^= bytes[i];
                    if (j >= newBytes.Length)
                        j = 0;
                }
            }
            return newBytes;
        }
        #endregion

    }
}
