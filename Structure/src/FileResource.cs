using System;
using System.Reflection;
using System.Resources;

namespace Structure
{
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Von der StronglyTypedResourceBuilder-Klasse
    // -Klasse generiert. Um eine Member hinzuzufügen oder zu entfernen, bearbeiten Sie Ihre .ResX-Datei, und führen Sie dann 
    // -ResGen ,mit der /str-Option erneut aus, oder erstellen Sie Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FileResource
    {
        /// <summary>
        /// Created lazily on first use and cached; concurrent first calls can create two managers,
        /// which is harmless as either one gives the same lookups.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null means lookups use the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FileResource()
        {
        }

        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the embedded .resx name; renaming the namespace or
                    // class breaks every lookup.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Structure.FileResource", typeof(FileResource).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcennachschlagevorgänge, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }

            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No applicable spectrum assigned ähnelt.
        /// </summary>
        internal static string NotAssignedFilterSpectrum
        {
            get
            {
                return ResourceManager.GetString("NotAssignedFilterSpectrum", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No applicable spectrum assigned ähnelt.
        /// </summary>
        internal static string NotAssignedIlluminantSpectrum
        {
            get
            {
                return ResourceManager.GetString("NotAssignedIlluminantSpectrum", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Byte[].
        /// </summary>
        internal static byte[] PublicKey
        {
            get
            {
                // Returns null if the resource is missing; the cast then yields null rather than
                // throwing.
                object obj = ResourceManager.GetObject("PublicKey", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static byte[] TemplateDatabase
        {
            get
            {
                object obj = ResourceManager.GetObject("TemplateDatabase", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
