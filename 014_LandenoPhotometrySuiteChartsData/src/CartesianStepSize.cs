namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum CartesianStepSize
{
    /// <summary>
    /// Automatic is 0, so a default value means automatic stepping.
    /// </summary>
    Automatic=0,
    Fixed    =1
}
