namespace Structure
{
    /// <summary>
    /// The label node of a database; its texts and values live in its LDIs and infos.
    /// </summary>
    public class DatabaseLabel : BasicObject
    {
    }
}
