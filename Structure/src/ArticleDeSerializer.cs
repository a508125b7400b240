/*
 * Saves and loads an Article as a single binary-formatted file. Before the object graph is
 * written, Write runs and discards any callback queued in LazyULDAccessories.CallBacks under the
 * article's ID. Read opens the file and casts the deserialized root back to Article.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Structure.ULDAccessories;

namespace Structure
{
    public static class ArticleDeSerializer
    {
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void Write(Article article, string filePath)
        {
            // TryRemove takes the callback out before it is invoked, so a second Write of the same
            // article does not run it again.
            if (LazyULDAccessories.CallBacks.TryRemove(article.ID, out var action))
            {
                action();
            }
            // FileMode.Create overwrites an existing file rather than appending to it.
            using (var stream = System.IO.File.Open(filePath, FileMode.Create))
            {
#pragma warning disable SYSLIB0011
                var bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
#pragma warning restore SYSLIB0011
                bin.Serialize(stream, article);
                stream.Flush();
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static Article Read(string filePath)
        {
            // FileShare.ReadWrite lets the file stay open for writing elsewhere while it is being
            // read.
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
#pragma warning disable SYSLIB0011
                var bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
#pragma warning restore SYSLIB0011
                // The cast throws if the stored root object is not an Article.
                return (Article)bin.Deserialize(stream);
            }
        }
    }
}
