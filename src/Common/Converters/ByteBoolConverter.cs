/*
 * Converts byte payloads to flags and 16-bit words, low byte first. getBooleanArray reads each
 * byte from bit 0 upward, while getByteArray packs the last flag into bit 0, so feeding one's
 * output into the other gives the flags back in reverse order.
 */
using System;

namespace DrateVan.Common.Converters
{
    /// <summary>
    /// 字节与标志位、16位字之间的转换（低字节在前）
    /// </summary>
    public static class ByteBoolConverter
    {
        /// <summary>
        /// 每字节8个标志：第k个标志是第k/8字节的第k%8位
        /// </summary>
        public static bool[] getBooleanArray(byte[] value)
        {
            bool[] flags = new bool[value.Length * 8];
            for (int k = 0; k < flags.Length; k++)
            {
                // Bytes {0x01, 0x08} set flag 0 and flag 11, which is byte 1, bit 3.
                flags[k] = (value[k / 8] & (1 << (k % 8))) != 0;
            }
            return flags;
        }

        /// <summary>
        /// 16位值的两个字节，低字节在前；数组最后一个元素是第0位
        /// </summary>
        public static byte[] getByteArray(bool[] value)
        {
            int word = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i])
                {
                    // Only bits 0 to 15 are kept in the two returned bytes.
                    word |= 1 << (value.Length - 1 - i);
                }
            }
            return new byte[] { (byte)word, (byte)(word >> 8) };
        }

        /// <summary>
        /// 数据中的16位字，低字节在前
        /// </summary>
        public static ushort[] GetIntValue(byte[] value)
        {
            ushort[] words = new ushort[value.Length / 2];
            for (int i = 0; i < words.Length; i++)
            {
                // An odd trailing byte is dropped, and {0x34, 0x12} gives 0x1234.
                words[i] = (ushort)(value[2 * i] | (value[2 * i + 1] << 8));
            }
            return words;
        }

        /// <summary>
        /// 数据中的16位字，以十进制字符串表示
        /// </summary>
        public static string[] GetStringValue(byte[] value)
        {
            return Array.ConvertAll(GetIntValue(value), word => word.ToString());
        }
    }
}
