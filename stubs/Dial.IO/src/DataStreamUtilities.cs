// Stands in for Dial.IO.DataStreamUtilities of the maker's library: turns downloaded bytes back
// into the object graph they were serialized from.
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;

namespace Dial.IO;

public static class DataStreamUtilities
{
    /// <summary>Reads bytes written by <see cref="BinaryFormatter"/>.</summary>
    public static object Deserialize(byte[] data)
    {
        using var stream = new MemoryStream(data);
        return new BinaryFormatter().Deserialize(stream);
    }

    /// <summary>Reads bytes written by <see cref="SoapFormatter"/>.</summary>
    public static object DeserializeSoap(byte[] data)
    {
        using var stream = new MemoryStream(data);
        return new SoapFormatter().Deserialize(stream);
    }
}
