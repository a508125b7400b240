namespace Dial.Catalogues.Update
{
    /// <summary>How an update ended.</summary>
    public enum FinishStatus
    {
        UpdateNotNecessary,
        UpdateFinished,
        UpdateAborted
    }
}
