namespace StructureEnums;

/// <summary>Node sub types of dynamic attributes.</summary>
public enum DynamicAttributeType
{
    Text = 37
}

/// <summary>Ids of DA_Section (DA_Attributes.SectionId); the code only casts them.</summary>
public enum DynamicAttributeSection
{
}

/// <summary>Accessory kinds: NumericContent of information type 37 on accessory nodes.</summary>
public enum AccessoryType
{
}

/// <summary>Types of the additional PDFs of LUMsearch; the code only casts them.</summary>
public enum LUMsearchManufFeatureAddtionalPDFTypes
{
}

/// <summary>How groups are sorted.</summary>
public enum SortMode
{
    inwork,
    alphabetical
}
