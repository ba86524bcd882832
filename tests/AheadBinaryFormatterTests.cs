using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace Tests
{
    public class AheadBinaryFormatterTests
    {
        [Fact]
        public void ReadsBackWhatBinaryFormatterWrote()
        {
            string path = Path.Combine(Path.GetTempPath(), "ahead-" + System.Guid.NewGuid() + ".sav");
            var saved = new Utils.SerializableDictionary<int, int>();
            saved.Add(3, 7);
            saved.Add(5, 11);
            try
            {
                // Written the way GameManager.SaveGameNow writes the save file.
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, true);
                bf.Serialize(file, saved);
                file.Close();

                FileStream read = File.Open(path, FileMode.Open);
                var loaded = (Utils.SerializableDictionary<int, int>)new Utils.Binary.AheadBinaryFormatter().Deserialize(read);
                read.Close();

                Assert.Equal(2, loaded.Count);
                Assert.Equal(7, loaded[3]);
                Assert.Equal(11, loaded[5]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
