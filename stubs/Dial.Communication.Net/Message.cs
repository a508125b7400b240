// Stands in for Message, MessagePart, MessageTypes and DataType of the maker's messaging library
// Dial.Communication.Net: a typed message of keyed, typed parts, each of which may hold parts.
namespace Dial.Communication.Net;

public enum MessageTypes {
   ULDData,
   ManufValidRequest,
   ManufFeaturesRequest,
}

public enum DataType {
   kNone,
   kString,
   kBoolean,
   kInteger,
   kBinary,
}

/// <summary>What a message and a part share: parts added under a key, several per key allowed.</summary>
public abstract class MessagePartContainer {
   private readonly List<MessagePart> _parts = new List<MessagePart>();

   public MessagePart AddPart(string key, string value) => Add(new MessagePart(key, DataType.kString, value));

   public MessagePart AddPart(string key, bool value) => Add(new MessagePart(key, DataType.kBoolean, value));

   public MessagePart AddPart(string key, int value) => Add(new MessagePart(key, DataType.kInteger, value));

   public MessagePart AddPart(string key, byte[] value) => Add(new MessagePart(key, DataType.kBinary, value.ToArray()));

   /// <summary>A part that only holds parts.</summary>
   public MessagePart AddPart(string key) => Add(new MessagePart(key, DataType.kNone, null));

   /// <summary>The parts under the key, in the order they were added.</summary>
   public IEnumerable<MessagePart> GetParts(string key) {
      return _parts.Where(p => p.Key == key).ToList();
   }

   private MessagePart Add(MessagePart part) {
      _parts.Add(part);
      return part;
   }

   protected void CopyPartsTo(MessagePartContainer target) {
      foreach (var part in _parts) {
         target.Add(part.Copy());
      }
   }
}

public sealed class Message : MessagePartContainer {
   public Message(MessageTypes type) {
      Type = type;
   }

   public MessageTypes Type { get; }

   /// <summary>A deep copy: what reaches another client shares nothing with what was sent.</summary>
   internal Message Copy() {
      var copy = new Message(Type);
      CopyPartsTo(copy);
      return copy;
   }
}

public sealed class MessagePart : MessagePartContainer {
   private readonly object? _value;

   internal MessagePart(string key, DataType dataType, object? value) {
      Key = key;
      DataType = dataType;
      _value = value;
   }

   public string Key { get; }

   public DataType DataType { get; }

   public string String() => Value<string>(DataType.kString);

   public bool Boolean() => Value<bool>(DataType.kBoolean);

   public int Integer() => Value<int>(DataType.kInteger);

   public byte[] Binary() => Value<byte[]>(DataType.kBinary).ToArray();

   private T Value<T>(DataType dataType) {
      if (DataType != dataType) {
         throw new InvalidCastException($"Part '{Key}' holds {DataType}, not {dataType}.");
      }
      return (T)_value!;
   }

   internal MessagePart Copy() {
      var copy = new MessagePart(Key, DataType, _value is byte[] bytes ? bytes.ToArray() : _value);
      CopyPartsTo(copy);
      return copy;
   }
}
