namespace Dial.Catalogues.Update
{
    /// <summary>What a file of a database update is: run, put beside the database, or put beside the catalogue program (a serialized field of the update index).</summary>
    public enum CatalogueDatabaseUpdateFileType
    {
        Executable,
        Database,
        File
    }
}
