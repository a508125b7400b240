// Stands in for Dial.IO.DataStreamUtilities of the maker's library: turns downloaded bytes back
// into the object graph they were serialized from.
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;

namespace Dial.IO;

public static class DataStreamUtilities
{
    /// <summary>Reads bytes written by <see cref="BinaryFormatter"/>; a binder decides which types may be built.</summary>
    public static object Deserialize(byte[] data, SerializationBinder? binder = null)
    {
        using var stream = new MemoryStream(data);
        return new BinaryFormatter { Binder = binder }.Deserialize(stream);
    }

    /// <summary>Reads bytes written by <see cref="SoapFormatter"/>; a binder decides which types may be built.</summary>
    public static object DeserializeSoap(byte[] data, SerializationBinder? binder = null)
    {
        using var stream = new MemoryStream(data);
        return new SoapFormatter { Binder = binder }.Deserialize(stream);
    }
}
