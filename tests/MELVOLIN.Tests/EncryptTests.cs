/*
 * Round-trips values through Encrypt and expects corrupted or malformed input to decode to an
 * empty array rather than throw.
 */
using System;
using MELVOLIN.Common.Seruciry;
using Xunit;

namespace MELVOLIN.Tests
{
    public class EncryptTests
    {
        [Fact]
        public void DecodesWhatWasEncodedAndRefusesTamperedOrMalformedData()
        {
            var encoded = Encrypt.EncodeKeyString(42, "alpha", "beta");
            Assert.Equal(new[] { "alpha", "beta" }, Encrypt.DecodeKeyString(encoded));

            // Whatever single byte is changed, the result is the original values or nothing.
            var bytes = Convert.FromBase64String(encoded);
            var refused = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                // XOR with 0x20 flips one bit, and the second XOR restores it, so each pass
                // corrupts exactly one byte position.
                bytes[i] ^= 0x20;
                var decoded = Encrypt.DecodeKeyString(Convert.ToBase64String(bytes));
                bytes[i] ^= 0x20;
                if (decoded.Length == 0) refused++;
                else Assert.Equal(new[] { "alpha", "beta" }, decoded);
            }
            // At least one flip must be refused, so the decoder cannot accept every single-byte
            // change.
            Assert.True(refused > 0);

            Assert.Empty(Encrypt.DecodeKeyString("not base64!"));
            Assert.Empty(Encrypt.DecodeKeyString(Convert.ToBase64String(new byte[] { 1, 9, 9 })));
        }
    }
}
