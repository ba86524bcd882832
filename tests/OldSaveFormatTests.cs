/*
 * Builds old-format saves byte by byte and feeds them to PlayerDataDeserializer.DeserializeBytes.
 * Flatten turns nested strings, numbers, bools, UIDs, lists and dictionaries into an object table,
 * parents before their children, and Bplist lays that table out with its offset table and trailer.
 * Archive sits on top and builds the keyed archive's $objects list, giving one class entry to each
 * class name and linking objects by Uid. The tests check a full player record field by field,
 * archives that yield null, and truncated files that throw FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Serializer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The old save format: a keyed archive (NSKeyedArchiver's $objects/$top/UID conventions) in binary
    /// property-list form, read by PlayerDataDeserializer.DeserializeBytes into a PlayerDataObject.
    /// </summary>
    public class OldSaveFormatTests
    {
        /// <summary>
        /// A keyed-archive reference: Index is the position in the archive's $objects list, not in
        /// the property list's object table.
        /// </summary>
        struct Uid
        {
            public int Index;
            public Uid(int index) { Index = index; }
        }

        // A binary property list (bplist00): objects, then the offset table (2-byte offsets), then the
        // 32-byte trailer; references are 2 bytes, numbers big-endian.
        static byte[] Bplist(object root)
        {
            // Flatten puts the root at index 0, which is the top object the trailer names.
            var objects = new List<byte[]>();
            Flatten(root, objects);
            var bytes = new List<byte>(Encoding.ASCII.GetBytes("bplist00"));
            var offsets = new List<int>();
            foreach (byte[] o in objects)
            {
                offsets.Add(bytes.Count);
                bytes.AddRange(o);
            }
            int table = bytes.Count;
            foreach (int offset in offsets) bytes.AddRange(Big(offset, 2));
            // The 32-byte trailer: six unused bytes, the two size bytes, then three 8-byte fields
            // for object count, top object and where the offset table starts.
            bytes.AddRange(new byte[6]);
            bytes.Add(2); // offset size
            bytes.Add(2); // reference size
            bytes.AddRange(Big(objects.Count, 8));
            bytes.AddRange(Big(0, 8)); // the root is object 0
            bytes.AddRange(Big(table, 8));
            return bytes.ToArray();
        }

        /// <summary>
        /// Appends o and, recursively, everything it contains to objects, and returns o's index.
        /// The slot is reserved before children are flattened, so a container always precedes its
        /// contents. Equal values are not shared: each occurrence gets its own entry. Big writes
        /// indexes and offsets in two bytes, so a list beyond 65535 objects or bytes would not fit.
        /// </summary>
        static int Flatten(object o, List<byte[]> objects)
        {
            int index = objects.Count;
            objects.Add(null);
            var b = new List<byte>();
            if (o is string)
            {
                string s = (string)o;
                bool ascii = s.All(c => c < 128);
                Marker(b, ascii ? 5 : 6, s.Length);
                b.AddRange(ascii ? Encoding.ASCII.GetBytes(s) : Encoding.BigEndianUnicode.GetBytes(s));
            }
            else if (o is Uid)
            {
                int i = ((Uid)o).Index;
                // A UID below 256 takes marker 0x80 and one byte; larger ones take 0x81 and two
                // bytes.
                b.Add((byte)(i < 256 ? 0x80 : 0x81));
                b.AddRange(Big(i, i < 256 ? 1 : 2));
            }
            else if (o is bool) b.Add((byte)((bool)o ? 0x09 : 0x08));
            else if (o is int || o is long) Integer(b, Convert.ToInt64(o));
            else if (o is double)
            {
                b.Add(0x23);
                b.AddRange(Big(BitConverter.DoubleToInt64Bits((double)o), 8));
            }
            else if (o is Dictionary<string, object>)
            {
                var d = (Dictionary<string, object>)o;
                // Keys are flattened before values, and the dictionary's bytes list all key
                // references, then all value references.
                var keys = d.Keys.Select(k => Flatten(k, objects)).ToList();
                var values = d.Values.Select(v => Flatten(v, objects)).ToList();
                Marker(b, 0xD, d.Count);
                foreach (int r in keys.Concat(values)) b.AddRange(Big(r, 2));
            }
            else
            {
                // Any other value must be a sequence of objects, such as a List<object>; it is
                // written as an array of references.
                var refs = ((IEnumerable<object>)o).Select(v => Flatten(v, objects)).ToList();
                Marker(b, 0xA, refs.Count);
                foreach (int r in refs) b.AddRange(Big(r, 2));
            }
            objects[index] = b.ToArray();
            return index;
        }

        /// <summary>
        /// Counts 0 to 14 fit in the marker's low nibble. A larger count sets the nibble to 0xF and
        /// follows with an integer object: 20 items in an array give 0xAF, 0x10, 0x14.
        /// </summary>
        static void Marker(List<byte> b, int type, int count)
        {
            if (count < 15)
            {
                b.Add((byte)(type << 4 | count));
                return;
            }
            b.Add((byte)(type << 4 | 0xF));
            Integer(b, count);
        }

        /// <summary>
        /// Picks 1, 2, 4 or 8 bytes and stores log2 of the size in the marker. 300 gives 0x11 01
        /// 2C, 70000 gives 0x12 00 01 11 70, and any negative value such as -1 takes eight 0xFF
        /// bytes after 0x13.
        /// </summary>
        static void Integer(List<byte> b, long v)
        {
            int size = v < 0 || v > int.MaxValue ? 8 : v > ushort.MaxValue ? 4 : v > byte.MaxValue ? 2 : 1;
            b.Add((byte)(0x10 | (size == 8 ? 3 : size == 4 ? 2 : size - 1)));
            b.AddRange(Big(v, size));
        }

        /// <summary>
        /// Big-endian bytes of v's low size bytes; higher bits are dropped.
        /// </summary>
        static byte[] Big(long v, int size)
        {
            var r = new byte[size];
            for (int i = 0; i < size; i++) r[i] = (byte)(v >> (8 * (size - 1 - i)));
            return r;
        }

        /// <summary>The $objects table of a keyed archive: "$null" first, objects refer to each other by UID.</summary>
        class Archive
        {
            /// <summary>
            /// Slot 0 is "$null", so new Uid(0) stands for a null value; saveVersion relies on
            /// this.
            /// </summary>
            public readonly List<object> Objects = new List<object> { "$null" };
            readonly Dictionary<string, Uid> classes = new Dictionary<string, Uid>();

            public Uid Add(object o)
            {
                Objects.Add(o);
                return new Uid(Objects.Count - 1);
            }

            /// <summary>
            /// Each class name is described once, by $classname and $classes, and every object of
            /// that class shares that entry through $class. The remaining arguments alternate key
            /// and value.
            /// </summary>
            public Uid Object(string className, params object[] keysAndValues)
            {
                Uid cls;
                if (!classes.TryGetValue(className, out cls))
                {
                    cls = Add(new Dictionary<string, object> { { "$classname", className }, { "$classes", new List<object> { className, "NSObject" } } });
                    classes[className] = cls;
                }
                var fields = new Dictionary<string, object> { { "$class", cls } };
                for (int i = 0; i < keysAndValues.Length; i += 2) fields[(string)keysAndValues[i]] = keysAndValues[i + 1];
                return Add(fields);
            }

            List<object> Refs(IEnumerable<object> items)
            {
                // Items that are already Uids stay as references. Any other value is added as its
                // own entry in $objects and referred to by a new Uid.
                return items.Select(i => i is Uid ? i : Add(i)).ToList();
            }

            public Uid Collection(string className, params object[] items)
            {
                return Object(className, "NS.objects", Refs(items));
            }

            public Uid Dictionary(params object[] keysAndValues)
            {
                // Even positions are keys and odd positions are values, so Dictionary(5, 12, 7,
                // 300) maps 5 to 12 and 7 to 300.
                var keys = keysAndValues.Where((x, i) => i % 2 == 0);
                var values = keysAndValues.Where((x, i) => i % 2 == 1);
                return Object("NSMutableDictionary", "NS.keys", Refs(keys), "NS.objects", Refs(values));
            }

            public byte[] Bytes(Uid root)
            {
                return Bplist(new Dictionary<string, object>
                {
                    { "$archiver", "NSKeyedArchiver" },
                    { "$version", 100000 },
                    { "$top", new Dictionary<string, object> { { "root", root } } },
                    { "$objects", Objects },
                });
            }
        }

        [Fact]
        public void AnArchivedPlayerDataBecomesAPlayerDataObject()
        {
            var a = new Archive();
            Uid statistics = a.Object("Statistics",
                "helmetSmashed", 4,
                "kotAverageScore", 2.5,
                "favoriteCar", a.Add("car_speedy"),
                "favoriteCarDict", a.Dictionary(5, 12, 7, 300));
            Uid data = a.Object("PlayerDataObject",
                "gamePhase", 3,
                "unclaimedReward", -1,
                "tickets", 300,
                "fbLikeRewardReclaimed", true,
                "playerIdString", a.Add("p\u00e9 1"),
                "saveVersion", new Uid(0),
                "openCarIds", a.Collection("NSSet", 5, 7),
                "openLevelIds", a.Collection("NSArray", 51, 95),
                "seenGuideItems", a.Collection("NSMutableSet", "cars", "arenas"),
                "massLevels", a.Dictionary(5, 2),
                "previousDailyChallengesWithId", a.Collection("NSMutableArray", 3, 4),
                "statistics", statistics,
                "playerProfile", a.Object("PlayerProfile", "sessionCount", 70000, "iapMoneySpent", 1.5),
                "lastVungleShowDate", a.Object("NSDate", "NS.time", 5e8),
                "askLogin", false,
                "gameDifficulty", 1);
            // The archive's root is a dictionary whose "playerData" entry is an array holding the
            // player record.
            Uid root = a.Dictionary("playerData", a.Collection("NSArray", data));

            PlayerDataObject pd = new PlayerDataDeserializer().DeserializeBytes(a.Bytes(root));

            Assert.Equal(3, pd.gamePhase);
            Assert.Equal(-1, pd.unclaimedReward);
            Assert.Equal(300, pd.tickets);
            Assert.True(pd.fbLikeRewardReclaimed);
            Assert.Equal(1, pd.gameDifficulty);
            Assert.Equal("p\u00e9 1", pd.playerIdString);
            // saveVersion points at Uid 0, the "$null" entry, so it reads back as null.
            Assert.Null(pd.saveVersion);
            Assert.Equal(new[] { 5, 7 }, pd.openCarIds.OrderBy(i => i));
            Assert.Equal(new[] { 51, 95 }, pd.openLevelIds.OrderBy(i => i));
            Assert.Equal(new[] { "arenas", "cars" }, pd.seenGuideItems.OrderBy(s => s));
            Assert.Equal(2, pd.massLevels[5]);
            Assert.Equal(new[] { 3, 4 }, pd.previousDailyChallengesWithId);
            Assert.Equal(4, pd.statistics.helmetSmashed);
            Assert.Equal(2.5f, pd.statistics.kotAverageScore);
            Assert.Equal("car_speedy", pd.statistics.favoriteCar);
            Assert.Equal(300, pd.statistics.favoriteCarDict[7]);
            Assert.Equal(70000, pd.playerProfile.sessionCount);
            Assert.Equal(1.5f, pd.playerProfile.iapMoneySpent);
            // The NSDate stored for this field still reads as DateTime.MinValue, as asserted.
            Assert.Equal(DateTime.MinValue, pd.lastVungleShowDate);
            // No settings were archived, yet the result still has a settings object.
            Assert.NotNull(pd.settings);
        }

        [Theory]
        [InlineData("not an archive")]     // a property list whose root is an array
        [InlineData("root out of range")]  // $top names an object the table lacks
        [InlineData("no player data")]     // the root dictionary's playerData array is empty
        [InlineData("contains itself")]    // the root dictionary is its own playerData
        public void AnArchiveWithoutReadablePlayerDataGivesNull(string fault)
        {
            var a = new Archive();
            byte[] bytes;
            if (fault == "not an archive")
                bytes = Bplist(new List<object> { "playerData" });
            else if (fault == "root out of range")
                bytes = a.Bytes(new Uid(40));
            else if (fault == "no player data")
                bytes = a.Bytes(a.Dictionary("playerData", a.Collection("NSArray")));
            else
            {
                // The dictionary is built with a placeholder value, then its NS.objects list is
                // reached through Objects[root.Index]. Its first value is replaced with the
                // dictionary's own Uid, so playerData refers back to the root itself.
                Uid root = a.Dictionary("pd", 0);
                var values = (List<object>)((Dictionary<string, object>)a.Objects[root.Index])["NS.objects"];
                values[0] = root;
                bytes = a.Bytes(root);
            }

            Assert.Null(new PlayerDataDeserializer().DeserializeBytes(bytes));
        }

        [Fact]
        public void ABrokenPropertyListIsRefused()
        {
            // An archive whose root is the "$null" entry; it is valid as a property list and is
            // only cut here.
            byte[] good = new Archive().Bytes(new Uid(0));
            // Removes the eight bytes just before the trailer, the end of the offset table. The
            // trailer then claims more table than the file holds.
            byte[] truncated = good.Take(good.Length - 40).Concat(good.Skip(good.Length - 32)).ToArray();

            // Thirty bytes cannot hold the 8-byte header and the 32-byte trailer.
            Assert.Throws<FormatException>(() => new PlayerDataDeserializer().DeserializeBytes(good.Take(30).ToArray()));
            Assert.Throws<FormatException>(() => new PlayerDataDeserializer().DeserializeBytes(truncated));
        }
    }
}
