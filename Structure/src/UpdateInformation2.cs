/*
 * Adds a ToolSettings instance to the update record; it starts as a new default instance.
 */
namespace Structure;

[Serializable]
public class UpdateInformation2 : UpdateInformation
{
    public ToolSettings ExtendedSettings = new();
}
