using System.Collections;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace Tests
{
    public class NSCodingDeserializerTests
    {
        [Fact]
        public void DecodesAsciiAndDoubleByteStrings()
        {
            // A binary property list whose root is an array of "hi" (ASCII) and "hé" (UTF-16).
            var bytes = new List<byte>(Encoding.ASCII.GetBytes("bplist00"));
            bytes.AddRange(new byte[] { 0xA2, 1, 2 });                  // object 0 at 8: array of 2
            bytes.AddRange(new byte[] { 0x52, (byte)'h', (byte)'i' });  // object 1 at 11
            bytes.AddRange(new byte[] { 0x62, 0, (byte)'h', 0, 0xE9 }); // object 2 at 14
            bytes.AddRange(new byte[] { 8, 11, 14 });                   // offset table at 19
            var trailer = new byte[32];
            trailer[6] = 1;  // offset size
            trailer[7] = 1;  // reference size
            trailer[15] = 3; // object count
            trailer[23] = 0; // root object
            trailer[31] = 19; // offset table offset
            bytes.AddRange(trailer);

            var root = (ArrayList)new Serializer.NSCodingDeserializer().Deserialize(bytes.ToArray());

            Assert.Equal(2, root.Count);
            Assert.Equal("hi", root[0]);
            Assert.Equal("h\u00e9", root[1]);
        }
    }
}
