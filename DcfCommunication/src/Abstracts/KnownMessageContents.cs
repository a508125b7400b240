/*
 * Fixed values that ULD data messages carry under the Entity and EntityVersion part keys.
 */
namespace DcfCommunication.Abstracts;

public static class KnownMessageContents
{
    public static class UldData
    {
        public const string Entity = "Luminaire";
        public const int EntityVersion = 1;
    }
}
