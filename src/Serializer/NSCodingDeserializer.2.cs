using System.Text;

namespace Serializer
{
    public partial class NSCodingDeserializer
    {
        /// <summary>
        /// The length counts characters: one byte each in an ASCII string, two in a double-byte
        /// string, which is UTF-16 big-endian like every number in the list.
        /// </summary>
        private string DecodeString(int referenceNumber, bool doubleByte) {
            DebugLog("Decoding string");
            var lengthTuple = GetObjectLength(referenceNumber);
            var length = lengthTuple.Item1;
            var lengthOfLength = lengthTuple.Item2;

            int offset = objectOffsets[referenceNumber];
            int start = offset + 1 + lengthOfLength;
            string result;
            if (doubleByte) {
                result = Encoding.BigEndianUnicode.GetString(data, start, (int)length * 2);
            } else {
                result = Encoding.ASCII.GetString(data, start, (int)length);
            }
            DebugLog("String value " + result);

            return result;
        }
    }
}
