/*
 * Scrambles a byte array in place, and decode exactly reverses encode. Both walk pairs of bytes
 * from the two ends toward the middle. The outermost pairs, up to a quarter of the length and at
 * most 100, trade bit halves through the XOR of the pair before a key is applied. The remaining
 * pairs are only XORed with a key.
 */
using System;

/// <summary>
/// 活动界面，服务器文件json加密解密
/// </summary>
public static class SimpleEncrypt
{
    /// <summary>
    /// Start-side bytes use KeyF and end-side bytes use KeyE, in both methods.
    /// </summary>
    static byte KeyF = 0x9A;                    //字节，二进制10011010
    static byte KeyE = 0x9E;                    //字节，二进制10011110

    static byte FilterAA = 0xAA;                //1010 1010
    static byte Filter55 = 0x55;                //0101 0101

    public static void encode(Byte[] bytes)
    {
        if (bytes.Length < 4)
        {
            return;
        }

        int length = bytes.Length;

        //加密头部
        int halfLen = Math.Min(length / 4, 100);

        int midLen = length / 2;

        int idx = 0;
        for (; idx < halfLen; idx++)
        {
            int idxS = idx;
            int idxE = length - 1 - idx;

            byte byte0 = bytes[idxS];
            byte byte1 = bytes[idxE];

            byte xorByte = (byte)(byte0 ^ byte1);

            // The two masks are disjoint, so + acts as a bitwise OR. Since + binds tighter than ^,
            // the key applies to the combined byte.
            bytes[idx] = (byte)((byte0 & FilterAA) + (xorByte & Filter55) ^ KeyF);
            bytes[idxE] = (byte)((byte1 & Filter55) + (xorByte & FilterAA) ^ KeyE);
        }

        for (; idx < midLen; idx++)
        {
            int idxS = idx;
            int idxE = length - 1 - idx;

            byte byte0 = bytes[idxS];
            byte byte1 = bytes[idxE];

            bytes[idx] = (byte)(byte0 ^ KeyF);
            bytes[idxE] = (byte)(byte1 ^ KeyE);
        }
    }

    public static void decode(Byte[] bytes)
    {
        if (bytes.Length < 4)
        {
            return;
        }

        int length = bytes.Length;

        int halfLen = Math.Min(length / 4, 100);

        int midLen = length / 2;

        int idx = 0;
        for (; idx < halfLen; idx++)
        {
            int idxS = idx;
            int idxE = length - 1 - idx;

            byte byte0 = (byte)(bytes[idxS] ^ KeyF);
            byte byte1 = (byte)(bytes[idxE] ^ KeyE);

            byte xorByte = (byte)(byte0 ^ byte1);

            // Once the keys are removed, the XOR of the two bytes holds the missing halves. Each
            // original byte is rebuilt from its own kept bits plus the recovered ones.
            bytes[idx] = (byte)((byte0 & FilterAA) + (xorByte & Filter55));
            bytes[idxE] = (byte)((byte1 & Filter55) + (xorByte & FilterAA));
        }

        for (; idx < midLen; idx++)
        {
            int idxS = idx;
            int idxE = length - 1 - idx;

            byte byte0 = bytes[idxS];
            byte byte1 = bytes[idxE];

            bytes[idx] = (byte)(byte0 ^ KeyF);
            bytes[idxE] = (byte)(byte1 ^ KeyE);
        }
    }
}
