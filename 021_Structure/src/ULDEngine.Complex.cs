using Dial.Dialux.UnifiedLuminaireData;

namespace Structure
{
    public static partial class ULDEngine
    {
        internal static IProductDisp6 CreateComplexULD(Article article, bool allowInvalidPhotometries = false, bool forceRecreate = false)
        {
            throw new System.NotImplementedException();
        }
    }
}
