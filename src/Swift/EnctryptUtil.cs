/*
 * Provides three separate byte transforms: a reversible header-plus-bit-inversion scheme, MD5
 * hashing, and DES in CBC mode with zero padding. TextEncrypt prepends the four ASCII bytes ENC0
 * and complements each byte; IsEncrypted looks for that header, and TextUnencrypt strips it and
 * complements back. The string DES overloads funnel into one method per direction, filling in
 * UTF-8, DEFAULT_KEY and DEFAULT_IV, or the key reused as IV. That method turns the key and IV
 * into 8-byte arrays via GetKeys, calls the byte-array DES method, and encodes or parses Base64 or
 * hex. Decryption needs the same key, IV, encoding and OutputStyle used to encrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Linq;

namespace Swift
{
    public static class EnctryptUtil
    {
        //DES参数
        public const string DEFAULT_KEY = "YOUR_KEY";
        public const string DEFAULT_IV = "YOUR_IV_";

        /// <summary>
        /// Chooses the text form of DES output; DesDecrypt uses the same value to pick its parser,
        /// so both sides must agree.
        /// </summary>
        public enum OutputStyle
        {
            Base64           //对加密数据进行base64编码
            ,Hex16Str        //16进制字符串
        }

        // 头部标记
        private static byte[] header = Encoding.ASCII.GetBytes(new char[] { 'E', 'N', 'C', '0' });

        /// <summary>
        /// Null input or input shorter than four bytes is false. All four header bytes are compared
        /// without an early exit, and any array that happens to begin with ENC0 counts as
        /// encrypted.
        /// </summary>
        public static bool IsEncrypted(byte[] rawBytes)
        {
            if (rawBytes == null || rawBytes.Length < header.Length)
            {
                return false;
            }
            bool ret = true;
            for (int i = 0; i < header.Length; ++i)
            {
                if (header[i] != rawBytes[i])
                {
                    ret = false;
                }
            }
            return ret;
        }

        public static byte[] TextEncrypt(byte[] unencryptBytes)
        {
            if (unencryptBytes == null)
            {
                return null;
            }
            // The output is four bytes longer than the input; for example {0x41, 0x00} becomes E,
            // N, C, 0, 0xBE, 0xFF.
            byte[] cipher = new byte[unencryptBytes.Length + header.Length];

            Array.Copy(header, cipher, header.Length);

            for (int i = 0; i < unencryptBytes.Length; ++i)
            {
                //加密算法
                cipher[i + header.Length] = (byte)~unencryptBytes[i];//取反
            }
            return cipher;
        }

        public static byte[] TextUnencrypt(byte[] encryptBytes)
        {
            // Input without the header, including null, is returned as the same array, so plain
            // bytes pass straight through; a header-only array yields an empty array.
            if (!IsEncrypted(encryptBytes))
            {
                return encryptBytes;
            }
            byte[] cipher = new byte[encryptBytes.Length - header.Length];

            for (int i = 0; i < cipher.Length; ++i)
            {
                //解密算法
                cipher[i] = (byte)~encryptBytes[i + header.Length];
            }
            return cipher;
        }

        //转换字符串为MD5
        public static string Md5(string input,Encoding encoding)
        {
            byte[] md5HashByte = null;
            // The 16-byte digest becomes 32 uppercase hex digits; X2 keeps leading zeros, so 0x0A
            // is written as "0A".
            md5HashByte = Md5(encoding.GetBytes(input));
            //将MD5字节数组转换成字符串
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < md5HashByte.Length; ++i)
            {
                builder.Append(md5HashByte[i].ToString("X2"));
            }
            return builder.ToString();
        }

        public static string Md5(string input, string encodeType = "UTF-8")
        {
            // Looks the encoding up by its name, such as "UTF-8", then hashes with the Encoding
            // overload.
            Encoding encoding = Encoding.GetEncoding(encodeType);
            if (encoding == null)
            {
                return "";
            }
            return Md5(input, encoding);
        }

        public static byte[] Md5(byte[] inputByteArray)
        {
            byte[] md5HashByte = null;
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                md5HashByte = md5.ComputeHash(inputByteArray);
            }
            return md5HashByte;
        }

        public static byte[] DesEncrypt(byte[] inputByteArray, byte[] desKey, byte[] desIV)
        {
            // Both DES methods build a fresh provider with CBC and zero padding; key and IV must
            // be 8 bytes each, which GetKeys gives the string overloads.
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] cipherBytes = null;
            //set the mode for operation of the algorithm   
            des.Mode = CipherMode.CBC;
            //set the padding mode used in the algorithm.   
            des.Padding = PaddingMode.Zeros;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                //define the stream used for encryption   
                using (CryptoStream csEncrypt = new CryptoStream(memoryStream, des.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write))
                {
                    //write the byte data to the stream   
                    csEncrypt.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock zero-fills and writes the last partial block, so the cipher
                    // length is the input length rounded up to a multiple of 8: 5 bytes give 8,
                    // and 16 bytes stay 16 with no extra block.
                    csEncrypt.FlushFinalBlock();
                    cipherBytes = memoryStream.ToArray();
                }
            }
            return cipherBytes;
        }

        public static string DesEncrypt(string stringToEncrypt, string sKey, string sIV, Encoding encoding, OutputStyle outputStyle = OutputStyle.Base64)
        {
            byte[] encryptBytes = encoding.GetBytes(stringToEncrypt);

            byte[] key = GetKeys(sKey, encoding);
            // Key and IV strings are converted separately, each cut or zero-filled to 8 bytes.
            byte[] iv = GetKeys(sIV, encoding);

            byte[] cipherBytes = DesEncrypt(encryptBytes, key, iv);

            //对加密数据进行编码
            if (outputStyle == OutputStyle.Base64)
            {
                return Convert.ToBase64String(cipherBytes);
            }
            else
            {
                // BitConverter.ToString gives "0A-FF"; dropping the dashes leaves "0AFF", two
                // uppercase hex digits per byte, the form HexStr2ByteArray reads back.
                return BitConverter.ToString(cipherBytes).Replace("-", "");
            }
        }

        public static string DesEncrypt(string stringToEncrypt, string sKey, string sIV, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesEncrypt(stringToEncrypt, sKey, sIV, Encoding.UTF8, outputStyle);
        }

        public static string DesEncrypt(string stringToEncrypt, string key, Encoding encoding,OutputStyle outputStyle = OutputStyle.Base64)
        {
            // With only one key given, the same string also serves as the IV.
            return DesEncrypt(stringToEncrypt, key, key, encoding, outputStyle);
        }

        public static string DesEncrypt(string stringToEncrypt, string key, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesEncrypt(stringToEncrypt, key, Encoding.UTF8, outputStyle);
        }

        public static string DesEncrypt(string stringToEncrypt, Encoding encoding, OutputStyle outputStyle = OutputStyle.Base64)
        {
            // Falls back to the DEFAULT_KEY and DEFAULT_IV constants.
            return DesEncrypt(stringToEncrypt, DEFAULT_KEY, DEFAULT_IV, encoding, outputStyle);
        }

        public static string DesEncrypt(string stringToEncrypt, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesEncrypt(stringToEncrypt, Encoding.UTF8, outputStyle);
        }

        public static string DesDecrypt(string strClipher, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesDecrypt(strClipher, Encoding.UTF8, outputStyle);
        }

        public static string DesDecrypt(string strClipher, Encoding encoding, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesDecrypt(strClipher, DEFAULT_KEY, DEFAULT_IV, encoding, outputStyle);
        }

        public static string DesDecrypt(string strClipher, string key, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesDecrypt(strClipher, key, Encoding.UTF8, outputStyle);
        }

        public static string DesDecrypt(string strClipher, string key, Encoding encoding, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesDecrypt(strClipher, key, key, encoding, outputStyle);
        }

        public static string DesDecrypt(string strClipher, string key, string IV, OutputStyle outputStyle = OutputStyle.Base64)
        {
            return DesDecrypt(strClipher, key, IV, Encoding.UTF8, outputStyle);
        }

        public static string DesDecrypt(string strClipher, string key, string IV, Encoding encoding, OutputStyle outputStyle = OutputStyle.Base64)
        {
            byte[] cipheredBytes = null;
            byte[] clearBytes = null;

            // A null encoding returns an empty string before any parsing.
            if (encoding == null)
            {
                return "";
            }

            if (outputStyle == OutputStyle.Base64)
            {
                // Convert.FromBase64String throws FormatException for text that is not valid
                // Base64.
                cipheredBytes = Convert.FromBase64String(strClipher);
            }
            else
            {
                cipheredBytes = HexStr2ByteArray(strClipher);
            }

            byte[] desKeyBytes = GetKeys(key, encoding);
            byte[] desIVBytes = GetKeys(IV, encoding);

            clearBytes = DesDecrypt(cipheredBytes, desKeyBytes, desIVBytes);

            // Zero padding is not stripped when decrypting, so the bytes still end with the zeros
            // added at encryption; a 5-byte text comes back as 8 bytes, that is, three trailing
            // '\0' characters.
            return encoding.GetString(clearBytes);
        }

        public static byte[] DesDecrypt(byte[] inputByteArray, byte[] desKey, byte[] desIV)
        {
            byte[] clearBytes = null;
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // set the mode for operation of the algorithm   
            des.Mode = CipherMode.CBC;
            // set the padding mode used in the algorithm.   
            des.Padding = PaddingMode.Zeros;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                //define the stream used for decryption.   
                using (CryptoStream csDecrypt = new CryptoStream(memoryStream, des.CreateDecryptor(desKey, desIV), CryptoStreamMode.Write))
                {
                    // write the decrypted byte data to the stream   
                    csDecrypt.Write(inputByteArray, 0, inputByteArray.Length);
                    csDecrypt.FlushFinalBlock();
                    // get the decrypted data   
                    clearBytes = memoryStream.ToArray();
                }
            }
            return clearBytes;
        }

        private static byte[] HexStr2ByteArray(string str)
        {
            int nStrlen = str.Length;
            // Each pair of hex digits becomes one byte, so "0aFF" gives {0x0A, 0xFF} in either
            // case; an odd-length string makes the final Substring call throw.
            byte[] by = new byte[nStrlen / 2];

            for (int i=0;i<nStrlen;i+=2)
            {
                by[i/2] = Convert.ToByte(str.Substring(i,2),16);
            }
            return by;
        }

        private static byte[] GetKeys(string key)
        {
            return GetKeys(key, Encoding.UTF8);
        }

        private static byte[] GetKeys(string key,Encoding encoding)
        {
            // DES keys and IVs are always 8 bytes: a longer encoding keeps its first 8 bytes and a
            // shorter one is zero-filled; "abc" in UTF-8 gives 61 62 63 00 00 00 00 00. Multi-byte
            // characters count by their bytes.
            byte[] keys = new byte[8];
            // get the array of the entered text   
            byte[] textArray = encoding.GetBytes(key);
            // Copy the entered srting bytes to the byte array.   
            Array.Copy(textArray, keys, Math.Min(keys.Length, textArray.Length));
            return keys;
        }
    }
}
