// Stand-in of the engine's networking NetworkWriter and NetworkReader: not the engine. They encode
// and decode for real, little-endian, in the engine's wire forms (a packed uint32 takes 1 to 5 bytes),
// so what a writer wrote reads back the same.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream); }

        /// <summary>The bytes written so far.</summary>
        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }

        public void Write(ushort value) { writer.Write(value); }

        public void Write(float value) { writer.Write(value); }

        public void Write(Vector2 value) { Write(value.x); Write(value.y); }

        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }

        // Small values take fewer bytes: up to 240 one byte, up to 2287 two, up to 67823 three,
        // up to 2^24-1 four, else five.
        public void WritePackedUInt32(uint value)
        {
            if (value <= 240)
            {
                writer.Write((byte)value);
            }
            else if (value <= 2287)
            {
                writer.Write((byte)((value - 240) / 256 + 241));
                writer.Write((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                writer.Write((byte)249);
                writer.Write((byte)((value - 2288) / 256));
                writer.Write((byte)((value - 2288) % 256));
            }
            else if (value <= 16777215)
            {
                writer.Write((byte)250);
                writer.Write((byte)(value & 0xFF));
                writer.Write((byte)((value >> 8) & 0xFF));
                writer.Write((byte)((value >> 16) & 0xFF));
            }
            else
            {
                writer.Write((byte)251);
                writer.Write(value);
            }
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public ushort ReadUInt16() { return reader.ReadUInt16(); }

        public float ReadSingle() { return reader.ReadSingle(); }

        public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }

        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }

        public uint ReadPackedUInt32()
        {
            byte a0 = reader.ReadByte();
            if (a0 < 241) return a0;
            byte a1 = reader.ReadByte();
            if (a0 <= 248) return (uint)(240 + 256 * (a0 - 241) + a1);
            byte a2 = reader.ReadByte();
            if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
            if (a0 == 250) return (uint)(a1 | (a2 << 8) | (reader.ReadByte() << 16));
            return (uint)(a1 | (a2 << 8) | (reader.ReadByte() << 16)) | ((uint)reader.ReadByte() << 24);
        }
    }
}
