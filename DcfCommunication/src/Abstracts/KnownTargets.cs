/*
 * Target names a caller can pass to CreateMessageForSendingUlds, which stores them under the
 * Target part.
 */
namespace DcfCommunication.Abstracts;

public static class KnownTargets
{
    public const string DialuxProject = "Project";
    public const string Database = "UserDatabase";
}
