/*
 * Parses a binary property list held in a byte array into plain .NET objects: dictionaries become
 * Hashtable, arrays ArrayList, strings string, integers long, UIDs ulong, reals and dates double,
 * and booleans bool. Deserialize reads the 32-byte trailer, checks it against the buffer, loads
 * the offset table that maps each reference number to a byte offset, and then decodes the root
 * reference. DecodeObject dispatches on the high nibble of each object's marker byte. Containers
 * read their child reference numbers and call DecodeObject again, so decoding is a depth-first
 * recursion over instance state that Deserialize resets on each call.
 */
using System;
using System.Collections.Generic;
using System.ArrayExtensions;
using Utils;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

namespace Serializer
{
    public partial class NSCodingDeserializer
    {
        /// <summary>
        /// The whole input buffer; every offset held below indexes into it.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Byte offset of each object, indexed by reference number; filled from the offset table
        /// before any object is decoded.
        /// </summary>
        private int[] objectOffsets;
        /// <summary>
        /// Width in bytes of each offset-table entry, taken from trailer byte 6.
        /// </summary>
        private int offsetSize;
        /// <summary>
        /// Width in bytes of each reference number stored inside arrays and dictionaries, taken
        /// from trailer byte 7.
        /// </summary>
        private int referenceNumberSize;
        private int objectCount;
        private int rootObjectReferenceNumber;
        private int offsetTableOffset;

        private static readonly int headerSize = 8;
        private static readonly int footerSize = 32;

        /// <summary>
        /// Current recursion depth, used only to indent debug output; it starts at -1 so that the
        /// root prints at depth 0.
        /// </summary>
        private int objectDepth;
        /// <summary>
        /// Reference numbers open on the current decode path. A reference met again while it is
        /// still open is a cycle, and it decodes to null instead of recursing forever.
        /// </summary>
        private HashSet<int> referencesInProgress;

        private enum ReaderState {
            Header,
            ItemType,
            DictionaryItemReferences
        }

        // Object types
        private enum ObjectType {
            /// <summary>
            /// Each value is the high four bits of an object's marker byte; the low four bits hold
            /// a length or a singleton value.
            /// </summary>
            Singleton = 0x0,
            Integer = 0x1,
            Float = 0x2,
            Date = 0x3,
            BinaryData = 0x4,
            SingleByteString = 0x5,
            DoubleByteString = 0x6,
            UID = 0x8,
            Array = 0xA,
            Dictionary = 0xD,
        }

		/// <summary>
		/// Overlays a uint and a float on the same four bytes, so writing the raw bits and then
		/// reading FloatValue reinterprets them without any arithmetic.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		private struct UIntFloat {
			[FieldOffset(0)]
			public uint IntValue;

			[FieldOffset(0)]
			public float FloatValue;
		}

		[StructLayout(LayoutKind.Explicit)]
		private struct UIntDouble {
			[FieldOffset(0)]
			public ulong IntValue;

			[FieldOffset(0)]
			public double DoubleValue;
		}

		/// <summary>
		/// Reads four big-endian bytes as an IEEE 754 single; for example, 3F 80 00 00 gives 1.0.
		/// </summary>
		public float ToSingle(byte[] value, int index) {
			var intValue = ReadUInt (value, index, 4);
			return ToSingle (intValue);
		}

		public float ToSingle(uint value) {
			UIntFloat converter = new UIntFloat ();  
			converter.IntValue = value;
			return converter.FloatValue;
		}

		/// <summary>
		/// Works like ToSingle, but reads eight big-endian bytes as a double.
		/// </summary>
		public double ToDouble(byte[] value, int index) {
			var intValue = ReadULong (value, index, 8);
			return ToDouble (intValue);
		}

		public double ToDouble(ulong value) {
			UIntDouble converter = new UIntDouble ();  
			converter.IntValue = value;
			return converter.DoubleValue;
		}

		/// <summary>
		/// A null buffer, a buffer shorter than header plus trailer (40 bytes), or a trailer that
		/// is inconsistent with the buffer all throw FormatException.
		/// </summary>
		public object Deserialize(byte[] bytes) {
			if (bytes == null || bytes.Length < headerSize + footerSize) {
				throw new FormatException ("Property list is too short");
			}

			data = bytes;
			byte[] header = new byte[headerSize];

			for (int i = 0; i < headerSize; i++) {
				header [i] = bytes[i];
			}

			// The header is only logged; its contents are never checked.
			String headerString = Encoding.ASCII.GetString (header);
			DebugLog ("Header: " + headerString);

			byte[] footer = new byte[footerSize];
			for (int i = 0; i < footerSize; i++) {
				footer [i] = bytes [bytes.Length - footerSize + i];
			}

			// Trailer layout: byte 6 is the offset width and byte 7 the reference width, followed
			// by three eight-byte big-endian fields. Only the low four bytes of each field are
			// read, at 12, 20 and 28.
			offsetSize = footer [6];
			referenceNumberSize = footer [7];
			objectCount = ReadInt (footer, 12, 4);
			rootObjectReferenceNumber = ReadInt (footer, 20, 4);
			offsetTableOffset = ReadInt (footer, 28, 4);

			DebugLog ("Footer info:\nOffset size: " + offsetSize + "\n" +
				"Reference number size: " + referenceNumberSize + "\n" +
				"Object count: " + objectCount + "\n" +
				"Root reference: " + rootObjectReferenceNumber + "\n" +
				"Offset table offset: " + offsetTableOffset + "\n"
 			);

			// The sum is computed in long so that a large object count cannot overflow. For
			// example, offsetSize 2 with 10 objects needs 20 bytes from offsetTableOffset, and
			// those bytes must end at or before the trailer.
			if (offsetSize < 1 || referenceNumberSize < 1 || objectCount < 0 || offsetTableOffset < headerSize ||
				(long)offsetTableOffset + (long)offsetSize * objectCount > bytes.Length - footerSize) {
				throw new FormatException ("Property list footer does not match the data");
			}

			objectOffsets = new int[objectCount];
			for (int i = 0; i < objectCount; i++) {
				objectOffsets [i] = ReadInt (bytes, offsetTableOffset + offsetSize * i, offsetSize);
				// Each offset must land inside the buffer so that DecodeObject can read the marker
				// byte there.
				if (objectOffsets [i] < 0 || objectOffsets [i] >= bytes.Length) {
					throw new FormatException ("Property list object offset is out of range");
				}
			}

			referencesInProgress = new HashSet<int> ();
			objectDepth = -1;
			return DecodeObject (rootObjectReferenceNumber);
		}

        private object DecodeObject(int referenceNumber) {
            // Out-of-range reference numbers decode to null rather than throwing.
            if (referenceNumber < 0 || referenceNumber >= objectCount) return null;
            // Add fails if this reference is already open higher up the path. Removing the
            // reference after decoding lets an object referenced from several places be decoded
            // again at each one.
            if (!referencesInProgress.Add(referenceNumber)) return null;
            objectDepth++;
            int offset = objectOffsets[referenceNumber];
            // The high nibble gives the type; the low nibble is read later as a length or a
            // singleton value.
            byte tokenByte = (byte)(data[offset] >> 4);
            object item = null;
            if (tokenByte == (byte)ObjectType.Dictionary) {
                item = DecodeDictionary(referenceNumber);
            } else if (tokenByte == (byte)ObjectType.Array) {
                item = DecodeArray(referenceNumber);
            } else if (tokenByte == (byte)ObjectType.SingleByteString) {
                item = DecodeString(referenceNumber, false);
            } else if (tokenByte == (byte)ObjectType.DoubleByteString) {
                item = DecodeString(referenceNumber, true);
            } else if (tokenByte == (byte)ObjectType.Integer) {
                item = DecodeInteger(referenceNumber);
            } else if (tokenByte == (byte)ObjectType.UID) {
                item = DecodeUID(referenceNumber);
            } else if (tokenByte == (byte)ObjectType.Float) {
                item = DecodeFloat(referenceNumber);
            } else if (tokenByte == (byte)ObjectType.Singleton) {
                item = DecodeSingleton(referenceNumber);
            } else if (tokenByte == (byte)ObjectType.Date) {
                // Dates are decoded as their floating-point value, so they come back as double.
                item = DecodeFloat(referenceNumber);
            } else {
                DebugLog("#Warning: unrecognized type: " + tokenByte);
            }
            objectDepth--;
            referencesInProgress.Remove(referenceNumber);
            return item;
        }

        /// <summary>
        /// Big-endian: each byte is shifted by its distance from the end. For example, 01 02 gives
        /// 0x0102 = 258.
        /// </summary>
        private int ReadInt(byte[] array, int offset, int bytes) {
            int result = 0;
            bool allowNeg = false;

            for (int i = 0; i < bytes; i++) {
                byte value = array[offset + i];
                if (bytes < 4 && i == 0 && value < 0) {
                    allowNeg = true;
                }
                result |= value << ((bytes - 1 - i) * 8);
            }
            if (allowNeg && result > 0) result = -result;

            return result;
        }

        /// <summary>
        /// Same as ReadInt, but accumulates in a long so that eight-byte integers keep their high
        /// bytes.
        /// </summary>
        private long ReadLong(byte[] array, int offset, int bytes) {
            long result = 0;
            bool allowNeg = false;

            for (int i = 0; i < bytes; i++) {
                byte value = array[offset + i];
                if (bytes < 4 && i == 0 && value < 0) {
                    allowNeg = true;
                }
                result |= (long)((long)value << ((bytes - 1 - i) * 8));
            }
            if (allowNeg && result > 0) result = -result;

            return result;
        }

        private uint ReadUInt(byte[] array, int offset, int bytes) {
            uint result = 0;

            for (int i = 0; i < bytes; i++) {
                result |= (uint)((uint)array[offset + i] << ((bytes - 1 - i) * 8));
            }

            return result;
        }

        private ulong ReadULong(byte[] array, int offset, int bytes) {
            ulong result = 0;

            for (int i = 0; i < bytes; i++) {
                result |= (ulong)((ulong)array[offset + i] << ((bytes - 1 - i) * 8));
            }

            return result;
        }

        /// <summary>
        /// Returns the count or size, plus the number of bytes the length itself took after the
        /// marker. A nibble below 15 is the count itself, so 0x53 gives (3, 0). At 15 the length
        /// follows as an integer object: 0x5F 0x10 0x14 reads one byte (2^0) and gives (20, 2), so
        /// the content starts at offset + 1 + 2. Returns null when the following byte is not an
        /// integer marker.
        /// </summary>
        private Utils.Tuple<uint, int> GetObjectLength(int referenceNumber) {
            int offset = objectOffsets[referenceNumber];
            int startLength = data[offset] & 0xF;
            if (startLength < 15) {
                return new Utils.Tuple<uint, int>((uint)startLength, 0);
            } else {
                // Read after value 19 identifies the length
                byte integerToken = (byte)(data[offset + 1] >> 4);
                if (integerToken != (int)ObjectType.Integer) {
                    DebugLog("#Error reading object length: Encoding not int");
                    return null;
                } else {
                    // Decode as a normal unity int
                    int byteCount = data[offset + 1] & 0xF;
                    // A low nibble of n means 2^n bytes follow: 0 gives 1 byte, 1 gives 2, and 2
                    // gives 4.
                    byteCount = (int)Math.Pow(2, byteCount);

                    uint number = 0;
                    // Unsigned integer. Bytes are big-endian, so shift by size
                    for (int i = 0; i < byteCount; i++) {
                        number += (uint)data[offset + 2 + i] << ((byteCount - 1 - i)*8);
                    }
                    // The second item counts the integer's own marker byte plus its payload bytes.
                    return new Utils.Tuple<uint, int>(number, byteCount + 1);
                }
            }
        }

        private object DecodeDictionary(int referenceNumber) {
            DebugLog("Decoding dictionary");
            var lengthTuple = GetObjectLength(referenceNumber);
            var length = lengthTuple.Item1;
            var lengthOfLength = lengthTuple.Item2;

            int offset = objectOffsets[referenceNumber];
            
            DebugLog("Has " + length + " objects");

            Hashtable dictionary = new Hashtable();
            for (int i = 0; i < length; i++)
            {
                // All key references come first, followed by the value references in the same
                // order. For example, two entries with one-byte references and an inline length
                // put the keys at offset+1 and +2 and the values at +3 and +4.
                int keyReferenceNumber = (int)ReadUInt(data, offset + 1 + lengthOfLength + i * referenceNumberSize, referenceNumberSize);
                int valueReferenceNumber = (int)ReadUInt(data, offset + 1 + lengthOfLength + (i + (int)length) * referenceNumberSize, referenceNumberSize);
                DebugLog("Dict has object key: " + keyReferenceNumber + " value: " + valueReferenceNumber);

                // Hashtable.Add throws on a duplicate key, and also when a key decodes to null.
                dictionary.Add(DecodeObject(keyReferenceNumber), DecodeObject(valueReferenceNumber));
            }
            return dictionary;
        }

        private object DecodeArray(int referenceNumber) {
			DebugLog ("Decoding array");
			var lengthTuple = GetObjectLength(referenceNumber);
			var length = lengthTuple.Item1;
			var lengthOfLength = lengthTuple.Item2;

			int offset = objectOffsets[referenceNumber];

			DebugLog ("Has " + length + " objects");
			ArrayList array = new ArrayList ();
			for (int i = 0; i < (int)length; i++)
			{
				// Each element is one reference number, decoded in order; a cyclic or out-of-range
				// reference becomes a null entry.
				int objectReferenceNumber = (int)ReadUInt(data, offset + 1 + lengthOfLength + i * referenceNumberSize, referenceNumberSize);
				DebugLog ("Array has object: " + objectReferenceNumber);

				array.Add(DecodeObject(objectReferenceNumber));
			}
			return array;
		}

        private long DecodeInteger(int referenceNumber) {
            DebugLog("Decoding integer");
            var lengthTuple = GetObjectLength(referenceNumber);
            var length = lengthTuple.Item1;
            var lengthOfLength = lengthTuple.Item2;
            
            int offset = objectOffsets[referenceNumber];
            // For integers the nibble is a power-of-two exponent, so 0x11 means 2^1 = 2 bytes.
            int byteCount = (int)Math.Pow(2, length);
            long result = ReadLong(data, offset + 1 + lengthOfLength, byteCount);
            DebugLog("Integer value " + result);

            return result;
        }

        private ulong DecodeUID(int referenceNumber) {
            DebugLog("Decoding UID");
            var lengthTuple = GetObjectLength(referenceNumber);
            var length = lengthTuple.Item1;
            var lengthOfLength = lengthTuple.Item2;
            
            int offset = objectOffsets[referenceNumber];
            // UIDs store their size minus one in the nibble, so 0x80 means one byte.
            int byteCount = (int)length + 1;
            ulong result = ReadULong(data, offset + 1 + lengthOfLength, byteCount);
            DebugLog("UID value " + result);

            return result;
        }

        private double DecodeFloat(int referenceNumber) {
            DebugLog("Decoding floating point number");
            var lengthTuple = GetObjectLength(referenceNumber);
            var length = lengthTuple.Item1;
            var lengthOfLength = lengthTuple.Item2;
            
            int offset = objectOffsets[referenceNumber];

            double result;
            // Nibble 2 means a four-byte float, widened to double, and nibble 3 an eight-byte
            // double. Any other size logs an error and returns 0.
            if (length == 2) {
				result = ToSingle(data, offset + 1 + lengthOfLength);
			} else if (length == 3) {
                result = ToDouble(data, offset + 1 + lengthOfLength);
            } else {
                DebugLog("#Error: unknown object length for float");
                return 0;
            }
            DebugLog("Float value " + result);

            return result;
        }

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
                // Two bytes are read per character, so a length of 3 reads 6 bytes.
                result = Encoding.BigEndianUnicode.GetString(data, start, (int)length * 2);
            } else {
                result = Encoding.ASCII.GetString(data, start, (int)length);
            }
            DebugLog("String value " + result);

            return result;
        }

        private object DecodeSingleton(int referenceNumber) {
            DebugLog("Decoding singleton");
            int offset = objectOffsets[referenceNumber];
            
            // The low nibble picks the value: 0 is null, 8 false, 9 true and 15 fill. Fill and any
            // other nibble also return null.
            int value = data[offset] & 0xF;
            if (value == 0) {
                DebugLog("Singleton value null");
                return null; // null
            } else if (value == 8) {
                DebugLog("Singleton value false");
                return false;
            } else if (value == 9) {
                DebugLog("Singleton value true");
                return true; // true
            } else if (value == 15) {
                DebugLog("Singleton value fill");
                return null; // fill byte
            }
            return null;
        }

        private void DebugLog(String value) {
            // Indents by the current depth; Math.Max keeps the starting depth of -1 from producing
            // a negative count.
            Console.WriteLine(new string(' ', Math.Max(0, objectDepth)) + value);
        }
    }
}
