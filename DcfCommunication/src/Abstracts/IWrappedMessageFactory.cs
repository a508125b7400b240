/*
 * Creates wrapped messages of the three message types this library sends.
 */
namespace DcfCommunication.Abstracts;

public interface IWrappedMessageFactory
{
    IWrappedMessage ManufacturerValidRequest();

    IWrappedMessage ManufacturerFeaturesRequest();

    IWrappedMessage UldData();
}
