/*
 * Turns a keyed archive stored as a binary property list into the game's PlayerDataObject.
 * DeserializeBytes lets NSCodingDeserializer build a Hashtable, takes its "$objects" list and the
 * root index from "$top", and resolves the root with ReadItem. UIDs met after that are indexes
 * into the same list, resolved through ReadItem, which guards against cycles and hands each item
 * to DecodeItem. DecodeItem turns archived collection classes into Hashtable, ArrayList or
 * SerializableSet and fills known game classes field by field through reflection. The result is
 * taken from the root dictionary's "playerData" or "pd" array.
 */
using System;
using System.Collections.Generic;
using Utils;
using System.Collections;
using System.Reflection;
using Debug = UnityEngine.Debug;

namespace Serializer
{
    public class PlayerDataDeserializer
    {
		/// <summary>
		/// Result of the decode; it stays null unless a PlayerDataObject is found.
		/// </summary>
		private PlayerDataObject data;
		/// <summary>
		/// The archive's "$objects" list as decoded by NSCodingDeserializer; every index in
		/// ReadItem resolves against it.
		/// </summary>
		ArrayList objectList;
		object rootItem;
		/// <summary>
		/// MaxValue means "$top" supplied no root, in which case DeserializeBytes skips decoding.
		/// </summary>
		UInt64 rootItemIndex = UInt64.MaxValue;
		/// <summary>
		/// Indexes currently being decoded, so that an object referring back to itself yields null.
		/// </summary>
		HashSet<int> itemsInProgress = new HashSet<int>();

        public PlayerDataDeserializer()
        {
        }

        /// <summary>
        /// A FormatException from NSCodingDeserializer.Deserialize is not caught here and reaches
        /// the caller.
        /// </summary>
        public PlayerDataObject DeserializeBytes(byte[] bytes) {
            NSCodingDeserializer reader = new NSCodingDeserializer();
			object encodedData = reader.Deserialize(bytes);
			if (encodedData is Hashtable) {
				Hashtable dataHashtable = (Hashtable)encodedData;
				foreach (DictionaryEntry item in dataHashtable) {
					if (item.Key.ToString() == "$objects") {
						objectList = (ArrayList)item.Value;
					} else if (item.Key.ToString() == "$top") {
						Hashtable topHash =  (Hashtable)item.Value;
						// The root is a UID, which NSCodingDeserializer returns as a boxed ulong,
						// so the unboxing cast must use UInt64.
						rootItemIndex = (UInt64)topHash["root"];
					}
				}

				if (rootItemIndex != UInt64.MaxValue) {
					rootItem = ReadItem ((int)rootItemIndex);
				}
			} else {
				Debug.Log ("Object is a " + encodedData.GetType().ToString());
			}

			if (rootItem != null && rootItem is Hashtable) {
				Hashtable rootDictionary = (Hashtable)rootItem;
				foreach (DictionaryEntry entry in rootDictionary) {
					// Either key name is accepted. The first array, in enumeration order, whose
					// first element is a PlayerDataObject wins and ends the search.
					if (entry.Key.ToString () == "playerData" || entry.Key.ToString () == "pd") {
						if (entry.Value is ArrayList) {
							ArrayList dataArray = (ArrayList)entry.Value;

							if (dataArray.Count == 0)
								continue;

							object dataObject = dataArray [0];
							if (dataObject is PlayerDataObject) {
								data = (PlayerDataObject)dataObject;
								break;
							}
						}
					}
				}
			}

			return data;
        }

		private object ReadItem(int index) {
			// Bad indexes and a missing object list are logged and give null rather than throwing.
			if (objectList == null || index < 0 || index >= objectList.Count) {
				Debug.Log ("Error reading plist data, object index " + index + " out of range");
				return null;
			}
			if (!itemsInProgress.Add (index)) {
				Debug.Log ("Error reading plist data, object " + index + " contains itself");
				return null;
			}
			// The finally block removes the index even when decoding throws, so a shared object
			// can still be decoded again from elsewhere.
			try {
				return DecodeItem (index);
			} finally {
				itemsInProgress.Remove (index);
			}
		}

		private object DecodeItem(int index) {
            object item = objectList[index];

			if (item is Int32) {
				return (Int32)item;
			} else if (item is Int64) {
				return (Int64)item;
			} else if (item is String) {
                String itemString = (String)item;
                // The archive's "$null" string stands for a null reference.
                if (itemString == "$null") return null;
				return itemString;
			} else if (item is bool) {
				return (bool)item;
			} else if (item is Hashtable) {
				Hashtable itemDictionary = (Hashtable)item;
				// An archived object names its class through a UID in "$class" that points at a
				// class dictionary in the objects list. That index is read directly, not through
				// ReadItem.
				UInt64 classIndex = (UInt64)(itemDictionary["$class"]);
				object classObject = objectList [(int)classIndex];
				if (!(classObject is Hashtable)) {
					Debug.Log ("Error reading plist data, classdata is not Hashtable");
					return null;
				}

				Hashtable classDictionary = (Hashtable)classObject;
				String className = (String)classDictionary ["$classname"];

				// Check for Cocoa classes
				if (className == "NSDictionary" || className == "NSMutableDictionary") {
					// Decode into Hashtable
					Hashtable returnValue = new Hashtable ();

					// Keys and values are parallel arrays of UIDs; each pair is resolved with two
					// ReadItem calls.
					ArrayList keys = (ArrayList)itemDictionary ["NS.keys"];
					ArrayList values = (ArrayList)itemDictionary ["NS.objects"];

					if (keys.Count != values.Count) {
						Debug.Log (String.Format ("Error reading plist data, cdictionary has {0} keys and {1} values", keys.Count, values.Count));
						return null;
					}

					for (int idx = 0; idx < keys.Count; idx++) {
						UInt64 key = (UInt64)keys [idx];
						UInt64 value = (UInt64)values [idx];

						// Hashtable.Add throws if two keys decode equal or a key decodes to null.
						returnValue.Add (ReadItem ((int)key), ReadItem ((int)value));
					}
					
					return returnValue;
				} else if (className == "NSArray" || className == "NSMutableArray") {
					// Decode into List
					ArrayList returnValue = new ArrayList ();

					ArrayList values = (ArrayList)itemDictionary ["NS.objects"];
					for (int idx = 0; idx < values.Count; idx++) {
						UInt64 value = (UInt64)values [idx];
						object newItem = ReadItem ((int)value);
						returnValue.Add (newItem);
					}

					return returnValue;
				} else if (className == "NSSet" || className == "NSMutableSet") {
					// The set's element type is chosen from its first member: a string makes
					// SerializableSet<String>, anything else SerializableSet<int>. An empty set
					// returns null.
					object returnValue = null;

					ArrayList values = (ArrayList)itemDictionary ["NS.objects"];
					for (int idx = 0; idx < values.Count; idx++) {
						UInt64 value = (UInt64)values [idx];
						object newItem = ReadItem ((int)value);

						if (returnValue == null) {
							if (newItem is String) {
								returnValue = new SerializableSet<String> ();
							} else {
								returnValue = new SerializableSet<int> ();
							}
						}

						// Int64 members are narrowed to int; members of any other type are only
						// logged.
						if (newItem is String) {
							((SerializableSet<String>)returnValue).Add ((String)newItem);
						} else if (newItem is Int64) {
							((SerializableSet<int>)returnValue).Add ((int)(Int64)newItem);
						} else {
							Debug.LogError ("ArrayItem is " + newItem.GetType().Name);
						}
					}

					return returnValue;
				} else if (className == "NSString" || className == "NSMutableString") {
					String returnValue = (String)itemDictionary["NS.string"];
					return returnValue;
				} else {
                    object returnValue = null;

                    // Only these class names map to game types; an unknown name is logged and
                    // yields null.
                    if (className == "PlayerDataObject") {
						returnValue = new PlayerDataObject ();
					} else if (className == "Mission") {
						returnValue = new Mission ();
					} else if (className == "SaleIAP") {
						returnValue = new SaleIAP ();
					} else if (className == "RoundSettings") {
						returnValue = new RoundSettings ();
					} else if (className == "MissionPool") {
						returnValue = new MissionPool ();
					} else if (className == "Statistics") {
						returnValue = new Statistics ();
					} else if (className == "PlayerProfile") {
						returnValue = new PlayerProfile ();
					} else if (className == "MissionEndCondition") {
						returnValue = new Mission.EndCondition ();
					} else if (className == "MissionReward") {
						returnValue = new Mission.Reward ();
					} else {
						Debug.Log ("Error reading plist data, class " + className + " not found");
						return null;
					}

					// Then parse the actual hard data
					foreach (FieldInfo fieldInfo in returnValue.GetType().GetFields()) {
                        String fieldKey = fieldInfo.Name;
                        object value = itemDictionary[fieldKey];
                        if (value == null) {
                            continue;
                        }

                        // A UInt64 is a reference to another archived object and is decoded
                        // recursively. Plain Int64 and Double values are narrowed to Int32 and
                        // Single.
                        if (value is UInt64) {
							UInt64 indexNumber = (UInt64)value;
							value = ReadItem ((int)indexNumber);
						} else if (value is Int64) {
							Int64 int64value = (Int64)value;
							value = (Int32)int64value;
						} else if (value is Double) {
							Double doubleValue = (Double)value;
							value = (Single)doubleValue;
						}

						if (value == null)
							Debug.Log ("Value type: (null) target type: " + fieldInfo.FieldType.Name);
						else
							Debug.Log ("Value type: " + value.GetType ().Name + " target type: " + fieldInfo.FieldType.Name);
						
						// A Single destined for an Int32 field is truncated toward zero, so 2.7
						// becomes 2.
						if (value is Single && fieldInfo.FieldType == typeof(Int32)) {
							Single svalue = (Single)value;
							value = (Int32)svalue;
							Debug.Log ("Force except single to int32");
						}

                        // Hardcoded tentative hack to fix SerializableSets
                        Debug.Log("Field name " + fieldKey +" in object " + returnValue.GetType().Name);
						// Collections arrive as ArrayList or Hashtable and are converted by
						// matching the field type's name, with the first matching test winning.
						// For sets, only Int64 members are kept, each narrowed to int.
						if (value is ArrayList && fieldInfo.FieldType.Name.Contains ("SerializableSet")) {
							Debug.Log ("Conversion from ArrayList to SerializableSet<int>");

							SerializableSet<int> setData = new SerializableSet<int> ();
							ArrayList arrayData = (ArrayList)value;
							foreach (Object setItem in arrayData) {
								if (setItem is Int64) {
									Int64 int64value = (Int64)setItem;
									setData.Add ((Int32)int64value);
								}
							}

							value = setData;
						} else if (value is Hashtable && fieldInfo.FieldType.Name.Contains ("SerializableDictionary")) {
							Debug.Log ("Conversion from Hashtable to SerializableDictionary<int, int>");

							SerializableDictionary<int, int> setData = new SerializableDictionary<int, int> ();
							Hashtable data = (Hashtable)value;
							// Keys and values must both be Int64; any other type makes the cast
							// throw.
							foreach (Int64 key in data.Keys) {
								Int64 hashvalue = (Int64)data [key];
								setData.Add ((Int32)key, (Int32)hashvalue);
							}

							value = setData;
						} else if (value is ArrayList && fieldInfo.FieldType.Name.Contains ("EndCondition[]")) {
							Debug.Log ("Conversion from ArrayList to Mission.EndCondition[]");

							ArrayList list = (ArrayList)value;
							// Entries that are not EndCondition stay null, so the array keeps the
							// archive's length and positions.
							Mission.EndCondition[] arrayObject = new Mission.EndCondition[list.Count];

							for (int listIndex = 0; listIndex < list.Count; listIndex++) {
								object arrayItem = list [listIndex];
								if (arrayItem is Mission.EndCondition) {
									arrayObject [listIndex] = (Mission.EndCondition)arrayItem;
								}
							}

							value = arrayObject;
						} else if (value is ArrayList && fieldInfo.FieldType.Name.Contains ("Reward[]")) {
							Debug.Log ("Conversion from ArrayList to Mission.Reward[]");

							ArrayList list = (ArrayList)value;
							Mission.Reward[] arrayObject = new Mission.Reward[list.Count];

							for (int listIndex = 0; listIndex < list.Count; listIndex++) {
								object arrayItem = list [listIndex];
								if (arrayItem is Mission.Reward) {
									arrayObject [listIndex] = (Mission.Reward)arrayItem;
								}
							}

							value = arrayObject;
						} else if (value is ArrayList && fieldInfo.FieldType.Name.StartsWith ("List")) {
							Debug.Log ("Conversion from ArrayList to List<int>");

							List<int> setData = new List<int> ();
							ArrayList arrayData = (ArrayList)value;
							foreach (Object listItem in arrayData) {
								if (listItem is Int64) {
									Int64 int64value = (Int64)listItem;
									Debug.Log ("Add to list: " + int64value);
									setData.Add ((Int32)int64value);
								}
							}

							value = setData;
						}

						// A null result leaves the field untouched.
						if (value != null) {
							fieldInfo.SetValue (returnValue, value);
						}
					}

					return returnValue;
				}
			}

			return null;
        }

        /// <summary>
        /// Logs each entry as key=value.
        /// </summary>
        private void PrintHashtableContents(Hashtable table) {
            foreach (DictionaryEntry entry in table) {
                Debug.Log(String.Format("{0}={1}", entry.Key, entry.Value));
            }
        }

        /// <summary>
        /// Logs each item's ToString().
        /// </summary>
        private void PrintListContents(ArrayList list) {
            foreach (object item in list) {
                Debug.Log(item.ToString());
            }
        }
    }
}
