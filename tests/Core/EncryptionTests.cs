/*
 * Checks that both encryption helpers undo themselves: the DES string cipher on text mixing CJK
 * and ASCII, and the in-place byte scrambler, which must change the buffer yet leave byte 500 of a
 * 1001-byte input as it was.
 */
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void StringSecurityRoundTrips()
        {
            // The numbers 0 to 49 run together give a long ASCII tail after the non-ASCII prefix.
            string text = "账号=player-" + string.Concat(Enumerable.Range(0, 50));
            string cipher = StringSecurity.DESEncrypt(text);
            Assert.NotEqual(text, cipher);
            Assert.Equal(text, StringSecurity.DESDecrypt(cipher));
        }

        [Fact]
        public void SimpleEncryptRoundTrips()
        {
            // 1001 bytes: past the 100 mixed pairs at each end into the XOR-only middle.
            byte[] plain = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("{\"act\":7}", 111)) + "xx");
            // encode and decode change the array they are given, so the clone keeps the original
            // to compare against.
            byte[] bytes = (byte[])plain.Clone();
            SimpleEncrypt.encode(bytes);
            Assert.NotEqual(plain, bytes);
            Assert.Equal(plain[500], bytes[500]);
            SimpleEncrypt.decode(bytes);
            Assert.Equal(plain, bytes);
        }
    }
}
