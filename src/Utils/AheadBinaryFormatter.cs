using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Utils.Binary
{
	/// <summary>
	/// Reads back an object graph that BinaryFormatter wrote, as GameManager.SaveGameNow writes the
	/// save file.
	/// </summary>
	public class AheadBinaryFormatter
	{
		public object Deserialize(Stream serializationStream)
		{
			return new BinaryFormatter().Deserialize(serializationStream);
		}
	}
}
