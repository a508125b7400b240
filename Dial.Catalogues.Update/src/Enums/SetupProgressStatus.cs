namespace Dial.Catalogues.Update
{
    /// <summary>The state of the setup a program update runs.</summary>
    public enum SetupProgressStatus
    {
        Starting,
        Progress,
        Finished
    }
}
