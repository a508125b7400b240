namespace Dial.Catalogues.Update
{
    /// <summary>Why an update stopped before its end.</summary>
    public enum AbortReason
    {
        Error,
        Exception,
        UpdateCriterion,
        UserAbort
    }
}
