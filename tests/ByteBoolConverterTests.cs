/*
 * Tests that pin ByteBoolConverter's bit and byte order: flag positions within bytes, the reversed
 * packing of getByteArray, a round trip read back in reverse, and little-endian word decoding to
 * numbers and decimal strings.
 */
using DrateVan.Common.Converters;
using Xunit;

namespace DrateVan.Tests
{
    public class ByteBoolConverterTests
    {
        [Fact]
        public void GetBooleanArray_FlagKIsBitKMod8OfByteKDiv8()
        {
            bool[] flags = ByteBoolConverter.getBooleanArray(new byte[] { 0x01, 0x08 });

            Assert.Equal(16, flags.Length);
            for (int k = 0; k < flags.Length; k++)
            {
                // 0x01 sets bit 0 of byte 0, which is flag 0; 0x08 sets bit 3 of byte 1, which is
                // flag 8+3=11.
                Assert.Equal(k == 0 || k == 11, flags[k]);
            }
        }

        [Fact]
        public void GetByteArray_LastElementIsBit0_LowByteFirst()
        {
            bool[] flags = new bool[9];
            flags[0] = true;
            flags[8] = true;

            // With nine flags, flag 0 maps to bit 8 and flag 8 to bit 0, giving word 0x0101.
            Assert.Equal(new byte[] { 0x01, 0x01 }, ByteBoolConverter.getByteArray(flags));
        }

        [Fact]
        public void GetByteArray_ReadsBackInReverseOrder_AsInsideControlMask()
        {
            // InternalExternalSwitch 的顺序：功率、频率、脉宽、PA、MO；ReadInsideControl 反向读回
            bool[] written = { false, true, false, false, true };

            // Written flags 1 and 4 become bits 3 and 0, so only read flags 3 and 0 are set.
            bool[] read = ByteBoolConverter.getBooleanArray(ByteBoolConverter.getByteArray(written));

            Assert.True(read[0]);   // MO
            Assert.False(read[1]);  // PA
            Assert.False(read[2]);  // 脉宽
            Assert.True(read[3]);   // 频率
            Assert.False(read[4]);  // 功率
        }

        [Fact]
        public void GetIntValueAndGetStringValue_DecodeLittleEndianWords()
        {
            byte[] payload = { 0x34, 0x12, 0xFF, 0x00 };

            Assert.Equal(new ushort[] { 0x1234, 0x00FF }, ByteBoolConverter.GetIntValue(payload));
            Assert.Equal(new[] { "4660", "255" }, ByteBoolConverter.GetStringValue(payload));
        }
    }
}
