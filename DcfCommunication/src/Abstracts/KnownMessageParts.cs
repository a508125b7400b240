/*
 * Part keys under which DcfFramework writes message contents; a reader must look a part up with
 * the same string to find it.
 */
namespace DcfCommunication.Abstracts;

public static class KnownMessageParts
{
    public const string Entity = "Entity";
    public const string EntityVersion = "EntityVersion";
    public const string ManufacturerName = "ManufName";
    public const string Flag = "Flag";
    public const string Valid = "Valid";
    public const string Target = "Target";

    public const string Uld = "ULD";
}
