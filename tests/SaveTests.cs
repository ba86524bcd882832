/*
 * Tests of reading the save. A test writes save bytes with BinaryFormatter through a surrogate
 * that decides which fields go in, so it can leave out fields marked [OptionalField] and produce
 * what an older version of the game would have written. Those bytes are then read either by the
 * game's own start-up, through Player.Program.Start, or directly by AheadBinaryFormatter. A last
 * test checks that RoundSettings.DeepCopy leaves the copy sharing no set with the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Serializer;
using UnityEngine;
using Utils;
using Xunit;

namespace Tests
{
    /// <summary>The save: written with BinaryFormatter, read back with AheadBinaryFormatter, brought up to date at start.</summary>
    public class SaveTests
    {
        // Writes what the given writer puts in the place of each object of the given type.
        sealed class Surrogate : ISerializationSurrogate
        {
            /// <summary>
            /// Called for each object of the registered type with the SerializationInfo to fill;
            /// whatever it adds is all that is stored for that object.
            /// </summary>
            readonly Action<object, SerializationInfo> write;
            public Surrogate(Action<object, SerializationInfo> write) { this.write = write; }
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context) { write(obj, info); }
            /// <summary>
            /// The surrogate is used only for writing; reading goes through AheadBinaryFormatter,
            /// which does not use this selector.
            /// </summary>
            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The surrogate is registered for exactly the given type and for every streaming context,
        /// so the root and any nested object of that type go through write, while every other type
        /// is serialized as usual.
        /// </summary>
        static byte[] Write(object graph, Type type, Action<object, SerializationInfo> write)
        {
            var selector = new SurrogateSelector();
            selector.AddSurrogate(type, new StreamingContext(StreamingContextStates.All), new Surrogate(write));
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter { SurrogateSelector = selector }.Serialize(stream, graph);
                return stream.ToArray();
            }
        }

        // Writes the fields of obj, without those marked [OptionalField] if the save is of an older version.
        static Action<object, SerializationInfo> Fields(bool older)
        {
            return (obj, info) =>
            {
                // GetSerializableMembers returns the serializable instance fields and leaves out
                // those marked [NonSerialized].
                foreach (FieldInfo f in FormatterServices.GetSerializableMembers(obj.GetType()))
                {
                    // When older is false, every field is written. Passing FieldType keeps the
                    // declared type in the stream even when the value is null.
                    if (!older || !f.IsDefined(typeof(OptionalFieldAttribute), false)) info.AddValue(f.Name, f.GetValue(obj), f.FieldType);
                }
            };
        }

        static object Read(byte[] bytes)
        {
            // The bytes are decoded with the game's own formatter rather than BinaryFormatter, so
            // the tests check what the game itself can read.
            return new Utils.Binary.AheadBinaryFormatter().Deserialize(new MemoryStream(bytes));
        }

        /// <summary>
        /// In the null-version row, levels 113, 116, 121, 128 and 129 are opened, phase 2 becomes
        /// League, and an ad network id is assigned. The 1.9.5 row opens only 128 and 129. The
        /// 1.12.1 row opens none but still moves the phase to League and leaves purchaseReceipts
        /// null. In the 1.13.0 row the phase stays 2.
        /// </summary>
        [Theory]
        [InlineData(null, new[] { 113, 116, 121, 128, 129 }, (int)GamePhase.League)]
        [InlineData("1.9.5", new[] { 128, 129 }, (int)GamePhase.League)]
        [InlineData("1.12.1", new int[0], (int)GamePhase.League)]
        [InlineData("1.13.0", new int[0], 2)]
        public void ASaveOfAnOlderVersionIsReadWithoutItsLaterFieldsAndBroughtUpToDate(string version, int[] levelsAdded, int phase)
        {
            using (var run = new GameRun())
            {
                PlayerDataObject old = run.Game.PlayerData;
                // The old save has the version under test, phase 2, and level 51 as its only open
                // level, so any other open level must come from the upgrade.
                old.saveVersion = version;
                old.gamePhase = 2;
                old.openLevelIds.Clear();
                old.openLevelIds.Add(51);
                EngineLoop.RunFrames(0);
                // The save is written to the file gamedatau in the run's folder. Optional fields
                // are left out whenever the version differs from CurrentBundleVersion.version.
                File.WriteAllBytes(Path.Combine(run.Folder, "gamedatau"), Write(old, typeof(PlayerDataObject), Fields(version != CurrentBundleVersion.version)));
                // Starting the program loads that file the way the game does at launch, and brings
                // it up to date.
                Player.Program.Start();

                PlayerDataObject pd = run.Game.PlayerData;
                // FirstRun false shows the file was taken as an existing save and not replaced by
                // a new one.
                Assert.False(run.Game.FirstRun);
                Assert.Equal(CurrentBundleVersion.version, pd.saveVersion);
                // Open levels are sorted before comparing because their order is not checked; 51
                // comes first because it is the lowest id.
                Assert.Equal(new[] { 51 }.Concat(levelsAdded), pd.openLevelIds.OrderBy(i => i));
                Assert.Equal(phase, pd.gamePhase);
                Assert.Equal(version == null, pd.adNetworkId > 0);
                if (version == null) Assert.Empty(pd.redRivals);
                Assert.NotNull(pd.kothHighScores);
                Assert.Equal(version != "1.12.1", pd.purchaseReceipts != null);
            }
        }

        [Fact]
        public void AStoredSetDropsRepeatsAndADictionaryWithUnpairedKeysIsRefused()
        {
            // The set is written as a list named setaslist that holds 3 twice; reading it back
            // gives a set of just 3 and 4.
            var set = (SerializableSet<int>)Read(Write(new SerializableSet<int>(), typeof(SerializableSet<int>),
                (o, info) => info.AddValue("setaslist", new List<int> { 3, 4, 3 })));
            Assert.Equal(new[] { 3, 4 }, set.OrderBy(i => i));

            // Two keys with one value: reading such a dictionary has to fail.
            byte[] unpaired = Write(new SerializableDictionary<int, int>(), typeof(SerializableDictionary<int, int>), (o, info) =>
            {
                info.AddValue("keys", new List<int> { 1, 2 });
                info.AddValue("values", new List<int> { 10 });
            });
            Exception e = Record.Exception(() => Read(unpaired));
            // The formatter may wrap the dictionary's error in another exception, so the message
            // is taken from the inner exception when there is one.
            Assert.Contains("Found 2 keys and 1 values", (e.InnerException ?? e).Message);
        }

        [Fact]
        public void RoundSettingsDeepCopySharesNothingWithTheOriginal()
        {
            var settings = RoundSettings.SettingsWithAction(r =>
            {
                r.gravity = -100f;
                r.suddenDeathTypes = new SerializableSet<string> { "meteor" };
            });

            RoundSettings copy = settings.DeepCopy();
            // Adding to the copy's set while the original still holds only meteor shows the set
            // was copied, not shared.
            copy.suddenDeathTypes.Add("water");

            Assert.Equal(-100f, copy.gravity);
            Assert.Equal(new[] { "meteor" }, settings.suddenDeathTypes);
            Assert.Equal(2, copy.suddenDeathTypes.Count);
        }
    }
}
