// Stands in for the ULD creator of the host's luminaire-data tools: reads products from ULD or photometry files, saves them as ULD and sends them to a running host project.
using DcfCommunication;
using DcfCommunication.Abstracts;
using Dial.Dialux.UnifiedLuminaireData;

namespace Dial.Dialux.LuminaireDataTools;

public class ULDCreator
{
    /// <summary>
    /// Reads ULD bytes (byte[]) into a product; the bytes of an LDT or IES file give a product of
    /// one data item with one LEO.
    /// </summary>
    public object CreateFromSafearray(object content) => UldFile.Read((byte[])content);

    public object CreateFromFile(string fileName) => UldFile.Read(File.ReadAllBytes(fileName));
}

public class ULDCreatorClass : ULDCreator
{
    /// <summary>
    /// The product (an IProductDisp6) that SaveULD and SendToProject use.
    /// </summary>
    public object Product { get; set; }

    public object CreateFromSafearray(ref object content) => CreateFromSafearray(content);

    public void SaveULD(string fileName) => File.WriteAllBytes(fileName, (byte[])((IProductDisp6)Product).SaveSafeArray());

    /// <summary>
    /// Sends the product's ULD to every running program that accepts ULDs, for its project. Off
    /// Windows the messaging part refuses with PlatformNotSupportedException.
    /// </summary>
    public void SendToProject()
    {
        var uld = (byte[])((IProductDisp6)Product).SaveSafeArray();
        var framework = DcfFramework.DefaultInstance;
        var clients = framework.GetDialuxClientIds();
        if (clients.Length == 0)
            throw new InvalidOperationException("No running host program accepts ULDs.");
        if (!framework.SendMessage(framework.CreateMessageForSendingUlds(uld, KnownTargets.DialuxProject), clients))
            throw new InvalidOperationException("The ULD could not be sent to the host program.");
    }
}
