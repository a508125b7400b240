/*
 * Serializable update record holding checksum, text, URL, version and a priority that defaults to
 * 5.
 */
namespace Structure;

[Serializable]
public class UpdateInformation
{
    public string CheckSum = string.Empty;
    public int Priority = 5;
    public string Text = string.Empty;
    public string UpdateURL = string.Empty;
    public string Version = string.Empty;
}
