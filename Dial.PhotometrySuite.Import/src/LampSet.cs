namespace Dial.PhotometrySuite.Import;

/// <summary>
/// One lamp set as a file states it. Count is negative for absolute photometry; Flux is the flux of
/// the whole set in lm.
/// </summary>
internal sealed class LampSet
{
    public int Count;
    public string Name = string.Empty;
    public double Flux;
    public string Cct = string.Empty;
    public int Cri;
    public double Watts;
}
