/*
 * Redirects serialized type references to assemblies by short name during deserialization. It
 * first replaces a fixed public key token in the type name with null, then loads known assemblies
 * by name or falls back to resolving the type name alone.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Structure
{
    public sealed class ToCurrentAssemblySerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            typeName = typeName.Replace("PublicKeyToken=a9ef82ea066ade8f", "PublicKeyToken=null");

            // The longer names are tested first because the shorter ones are substrings of them.
            if (assemblyName.Contains("SearchTableWorksEnums"))
                return GetType(typeName, "SearchTableWorksEnums");
            if (assemblyName.Contains("SearchTableWorks"))
                return GetType(typeName, "SearchTableWorks");
            if (assemblyName.Contains("StructureEnums"))
                return GetType(typeName, "StructureEnums");
            if (assemblyName.Contains("Structure"))
                return GetType(typeName, "Structure");

            Type myType = Type.GetType(typeName);
            return myType;
        }

        private static Type GetType(string typeName, string assemblyName)
        {
            // Generic type names, which contain a backtick, are resolved with Type.GetType instead
            // of from the named assembly.
            if ((typeName.Contains('`')))
                return Type.GetType(typeName);
            
            Assembly assembly = Assembly.Load(assemblyName);
            return assembly?.GetType(typeName);
        }
    }
}
