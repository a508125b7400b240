namespace StructureEnums;

/// <summary>
/// Ids of the LanguageDependentInfoType table (LanguageDependentInfo.LanguageDependentInfoTypeID).
/// Ids the code writes as numbers: 12-21 and 26-36 additional texts, 38 deep link.
/// </summary>
public enum LanguageDependentInfoTypes
{
    Name = 0,
    LongName = Name,
    D2Name = Name,
    Number = 1,
    ProductionItemNumber = Number,
    D2Number = Number,
    Description = 2,
    D2Description = Description,
    MountingType = 8,
    /// <summary>Name of a design category.</summary>
    InformationName = 10,
    ApplicationLink = 39,
    AdvertisementText = 40,
    Address = 41,
    VersionNo = 42,
    EmailAddress = 43,
    EMailAddress2 = 44,
    Phone = 45,
    Phone2 = 46,
    Mobile = 47,
    Mobile2 = 48,
    URL = 49,
    ReleaseNote = 50,
    ChannelDispName = 51,
    Country_Name = 52,
    RegionName = 53,
    DynamicAttributeType = 54,
    LampColor = 55
}

public enum LangDepInfoType
{
    ShortDescription = LanguageDependentInfoTypes.Name,
    Number = LanguageDependentInfoTypes.Number,
    LongDescription = LanguageDependentInfoTypes.Description
}

public enum LangDepInfoTypes
{
    Name = LanguageDependentInfoTypes.Name,
    Number = LanguageDependentInfoTypes.Number
}

public enum LanguageDependentInformationTypes
{
    Name = LanguageDependentInfoTypes.Name
}

public enum LanguageDependentTypes
{
    /// <summary>Lamp types are design categories: their name is InformationName.</summary>
    LampType = LanguageDependentInfoTypes.InformationName
}

public enum LanguageId
{
    /// <summary>The language-neutral entries (language 0).</summary>
    INT = 0
}
