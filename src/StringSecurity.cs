/*
 * Encrypts strings with DES under a static key and IV and returns Base64, and reverses this. Text
 * is UTF-8 on both sides, so DESDecrypt(DESEncrypt(s)) returns s. Each call builds its own
 * provider and streams; only the key and IV are shared.
 */
using System;  
using System.IO;  
using System.Security.Cryptography;  
using System.Text;

/// <summary>
/// 字符串加密/解密操作类
/// </summary>
public sealed class StringSecurity
{
    /// <summary>
    /// Both arrays must be 8 bytes, the DES key and block size; CreateEncryptor and CreateDecryptor
    /// reject other lengths.
    /// </summary>
    private static byte[] key = System.Text.Encoding.ASCII.GetBytes("CHANGEME");
    private static byte[] iv = System.Text.Encoding.ASCII.GetBytes("11335577");

    /// <summary>
    /// DES加密字符串
    /// </summary>
    /// <param name="inputString">待加密的字符串</param>
    /// <returns>加密后的字符串</returns>
    public static string DESEncrypt(string inputString)
    {
        MemoryStream mStream = null;
        CryptoStream cStream = null;
        StreamWriter sWriter = null;
        DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
        try
        {
            mStream = new MemoryStream();
            cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(key, iv), CryptoStreamMode.Write);

            UTF8Encoding utf8encoding = new UTF8Encoding();
            sWriter = new StreamWriter(cStream, utf8encoding);
            sWriter.Write(inputString);
            sWriter.Flush();
            // Writes the padded last block. Without it, the final partial block would be missing
            // from the stream read next.
            cStream.FlushFinalBlock();
            // GetBuffer returns the whole backing array, which can be larger than the data, so
            // only Length bytes are encoded.
            return Convert.ToBase64String(mStream.GetBuffer(), 0, (int)mStream.Length);
        }
        finally
        {
            if (sWriter != null)
            {
                sWriter.Close();
            }
            if (cStream != null)
            {
                cStream.Close();
            }
            if (mStream != null)
            {
                mStream.Close();
            }
        }
    }
    /// <summary>
    /// DES解密字符串
    /// </summary>
    /// <param name="inputString">待解密的字符串</param>
    /// <returns>解密后的字符串</returns>
    public static string DESDecrypt(string inputString)
    {
        MemoryStream mStream = null;
        CryptoStream cStream = null;
        StreamReader sReader = null;
        DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
        try
        {
            // Input that is not valid Base64 throws FormatException here. Data with a wrong key or
            // padding fails in ReadToEnd with CryptographicException.
            mStream = new MemoryStream(Convert.FromBase64String(inputString));
            cStream = new CryptoStream(mStream, dCSP.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            
            sReader = new StreamReader(cStream, Encoding.UTF8);
            return sReader.ReadToEnd();
        }
        finally
        {
            if (sReader != null)
            {
                sReader.Close();
            }
            if (cStream != null)
            {
                cStream.Close();
            }
            if (mStream != null)
            {
                mStream.Close();
            }
        }
    }

}
