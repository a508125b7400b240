namespace Dial.PhotometrySuite.Charts.DataInterface;

public enum CartesianStepSize
{
    /// <summary>
    /// Automatic is 0, so a default value means automatic stepping.
    /// </summary>
    Automatic=0,
    Fixed    =1,

    // The name the cartesian chart uses: the full 180 degrees unless the distribution limits it.
    Full_180_Degree = Automatic
}
