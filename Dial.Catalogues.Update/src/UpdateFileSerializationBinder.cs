using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Dial.Catalogues.Update
{
    /// <summary>
    /// Lets the deserialization of a downloaded update file build only the update types of this
    /// assembly and the strings, numbers, dates and generic collections of them that they hold; any
    /// other type in the data ends the deserialization with a <see cref="SerializationException"/>.
    /// </summary>
    public sealed class UpdateFileSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("The type " + typeName + " is not expected in an update file.");
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic")
            {
                return type.GetGenericArguments().All(IsAllowed);
            }
            return type.Assembly == typeof(UpdateFileSerializationBinder).Assembly || type.IsPrimitive
                   || type == typeof(string) || type == typeof(DateTime) || type == typeof(object);
        }
    }
}
