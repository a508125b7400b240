using System;

namespace Structure
{
    /// <summary>
    /// Severity of an ULD log entry; a higher value is more severe.
    /// </summary>
    public enum ErrorClass
    {
        Warning,
        Error
    }

    /// <summary>
    /// How a luminaire can be shown, from Helper.GetLuminaireType.
    /// </summary>
    public enum LuminaireType
    {
        Simple,
        SimpleLED,
        SimpleWithModel,
        SimpleWithModelLED,
        Complex
    }

    /// <summary>
    /// Cache eviction order of ObjectCache.
    /// </summary>
    public enum CacheStrategy
    {
        LRU,
        LFU,
        FIFO,
        Random
    }

    /// <summary>
    /// Information type ids under the names the photometry export (011) uses.
    /// </summary>
    public enum EnumInformationType
    {
        LightOutputRatioOverride = StructureEnums.InfoTypes.LightOutputRatioOverride
    }

    // Feature bits of the four licence key fields (ToolLicense); LicenseFeatures4 bits name
    // languages as L<languageId>. No bit is named by the code.
    [Flags]
    public enum LicenseFeatures1 : ulong
    {
    }

    [Flags]
    public enum LicenseFeatures2 : ulong
    {
    }

    [Flags]
    public enum LicenseFeatures3 : ulong
    {
    }

    [Flags]
    public enum LicenseFeatures4 : ulong
    {
    }
}
