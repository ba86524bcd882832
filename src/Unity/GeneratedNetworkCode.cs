/*
 * Reads and writes values for Unity's NetworkReader and NetworkWriter using one wire layout: a
 * 16-bit element count, followed by the elements in order. Int arrays store each element as a
 * packed unsigned 32-bit value. Float arrays store raw 32-bit floats. The sync list hands each
 * item to its own SerializeItem and DeserializeItem. Every numbered writer variant repeats the
 * body of its base writer, so one reader decodes the output of all of them. A writer and its
 * reader must stay in step, because the reader consumes exactly the count it finds and then stops.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        /// <summary>
        /// Replaces the list's contents with the items read from the stream; the stream must be
        /// positioned at a count written by _WriteStructMySyncList_SyncTransform.
        /// </summary>
        public static void _ReadStructMySyncList_SyncTransform(NetworkReader reader, SyncTransform.MySyncList instance)
        {
            // The count is read before the list is cleared, and the loop makes exactly this many
            // DeserializeItem calls; a count of zero leaves the list empty.
            ushort num = reader.ReadUInt16();
            // Clearing first makes the result a full replacement of what the list held rather than
            // an append to it.
            instance.Clear();
            for (ushort i = 0; i < num; i++)
            {
                // Items are decoded and added in stream order, so the list ends up in the same
                // order the writer sent them.
                instance.AddInternal(instance.DeserializeItem(reader));
            }
        }

        /// <summary>
        /// Writes the list's count and then each item in index order, which is the layout
        /// _ReadStructMySyncList_SyncTransform expects.
        /// </summary>
        public static void _WriteStructMySyncList_SyncTransform(NetworkWriter writer, SyncTransform.MySyncList value)
        {
            // The count goes on the wire as a 16-bit value, the same width the reader reads back.
            ushort count = (ushort)value.Count;
            writer.Write(count);
            for (ushort i = 0; i < count; i++)
            {
                // GetItem supplies the element and SerializeItem encodes it, so the list type owns
                // the format of each item.
                value.SerializeItem(writer, value.GetItem(i));
            }
        }

        /// <summary>
        /// Writes a length-prefixed int array that _ReadArrayInt32_None decodes.
        /// </summary>
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
        {
            // A null array is written as count 0, which the reader turns into an empty array, so
            // null and empty both arrive as empty.
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                // The length comes first so the reader can size its array before it reads any
                // element.
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    // Each int is cast to uint and written in packed form. For {3, -1} the stream
                    // holds count 2, then 3, then 4294967295, and the reader's cast back to int
                    // restores -1. Small non-negative values take fewer bytes than large or
                    // negative ones.
                    writer.WritePackedUInt32((uint)value[i]);
                }
            }
        }

        /// <summary>
        /// Decodes the layout written by _WriteArrayInt32_None and its numbered variants, and
        /// returns a non-null array on every path.
        /// </summary>
        public static int[] _ReadArrayInt32_None(NetworkReader reader)
        {
            int num = (int)reader.ReadUInt16();
            // A count of 0 returns a fresh empty array, whether the writer sent an empty array or
            // null.
            if (num == 0)
            {
                return new int[0];
            }
            int[] array = new int[num];
            for (int i = 0; i < num; i++)
            {
                // ReadPackedUInt32 undoes the packed encoding, and the int cast maps values above
                // int.MaxValue back to negatives.
                array[i] = (int)reader.ReadPackedUInt32();
            }
            return array;
        }

        /// <summary>
        /// _WriteArrayInt32_None1, None2 and None3 have the same body as _WriteArrayInt32_None, so
        /// their output is read with _ReadArrayInt32_None.
        /// </summary>
        public static void _WriteArrayInt32_None1(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.WritePackedUInt32((uint)value[i]);
                }
            }
        }

        public static void _WriteArrayInt32_None2(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.WritePackedUInt32((uint)value[i]);
                }
            }
        }

        public static void _WriteArrayInt32_None3(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.WritePackedUInt32((uint)value[i]);
                }
            }
        }

        /// <summary>
        /// Float counterpart of the int writer: it uses the same count prefix and writes null as
        /// count 0, but each element is a fixed four-byte float with no packing.
        /// </summary>
        public static void _WriteArraySingle_None(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    // Each float takes four bytes after the two-byte count, so an array of three
                    // floats occupies 14 bytes.
                    writer.Write(value[i]);
                }
            }
        }

        /// <summary>
        /// Reads the float layout back; like the int reader, it returns an empty array rather than
        /// null for count 0.
        /// </summary>
        public static float[] _ReadArraySingle_None(NetworkReader reader)
        {
            int num = (int)reader.ReadUInt16();
            if (num == 0)
            {
                return new float[0];
            }
            float[] array = new float[num];
            for (int i = 0; i < num; i++)
            {
                // ReadSingle consumes four bytes per element, in the order the writer wrote them.
                array[i] = reader.ReadSingle();
            }
            return array;
        }

        /// <summary>
        /// The numbered float writers None1 through None10 repeat _WriteArraySingle_None exactly,
        /// so _ReadArraySingle_None decodes any of them.
        /// </summary>
        public static void _WriteArraySingle_None1(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None2(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None3(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None4(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None5(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None6(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None7(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None8(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None9(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }

        public static void _WriteArraySingle_None10(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
            }
            else
            {
                ushort num = (ushort)value.Length;
                writer.Write(num);
                for (ushort i = 0; i < value.Length; i++)
                {
                    writer.Write(value[i]);
                }
            }
        }
    }
}
