namespace StructureEnums;

/// <summary>
/// Ids of the InformationType table (Information.InformationTypeID) that BasicObject reads and
/// writes. Ids the code writes as numbers: 19 PDF/template name, 37 accessory type, 41 accessory
/// combinations of a template, 46 invalid photometry, 51, 52 modification date, 55 socket,
/// 56 power range.
/// </summary>
public enum InfoTypes
{
    /// <summary>Same id as the name text (LanguageDependentInfoTypes.Name); Group compares texts with it.</summary>
    Name = LanguageDependentInfoTypes.Name,
    /// <summary>Same id as the description text; Group compares texts with it.</summary>
    Description = LanguageDependentInfoTypes.Description,
    NoLamps = 4,
    TotalLoad = 5,
    /// <summary>Dialux id of a design category.</summary>
    ObjectUID = 10,
    UpdateGUID = 25,
    UpdateGUI = UpdateGUID,
    FilterUpdateGuid = UpdateGUID,
    Ean = 31,
    /// <summary>Old yes/no form of OverridePhotometricGeometryEnum (migrated by a fixer).</summary>
    OverridePhotometricGeometry = 32,
    BatteryPowerSupply = 59,
    ElectricCurrent = 60,
    OverridePhotometricGeometryEnum = 69,
    ApplianceClass = 70,
    ApplyFilterSpectrum = 71,
    ChannelInternalName = 72,
    ChargingPower = 73,
    Comment = 74,
    CountryDefault = 75,
    Currency = 76,
    EmergencyBallastLumenFactor = 77,
    ExpirationDate = 78,
    FluxCorrectionFactor = 79,
    Group_SortNo = 80,
    IkRating = 81,
    InternalFileName = 82,
    InternalMarks = 83,
    InternalName = 84,
    LDCRotation = 85,
    LEOID = 86,
    LanguageID = 87,
    NominalVoltage = 88,
    OverridePhotometry = 89,
    /// <summary>Order information (part name) of a luminaire case.</summary>
    Part = 90,
    PhotometricCalculationIncomplete = 91,
    Position = 92,
    Price = 93,
    ProductTypeID = 94,
    ReferenceNodeID = 95,
    RotationOrder = 96,
    SortNo = 97,
    StandardLampId = 98,
    StandbyPower = 99,
    /// <summary>Numeric content 1 on a module: its light output ratio is overridden.</summary>
    LightOutputRatioOverride = 104
}

/// <summary>Information type ids under the names the repositories use.</summary>
public enum InformationTypes
{
    /// <summary>Deleted mark: content "0" (DeletedStatusCodes.NotExist).</summary>
    Status = 8,
    DialuxID = InfoTypes.ObjectUID,
    GroupDataSetLastUpdated = InfoTypes.UpdateGUID,
    GroupSortNumber = InfoTypes.Group_SortNo,
    OrderInformationChapter98 = InfoTypes.Part,
    /// <summary>Language id a hierarchy is stored for.</summary>
    ID = 100,
    /// <summary>Automatic information of a luminaire case that holds the case's family id.</summary>
    TextBetweenCaseAndLuminaire = 101
}

public enum InformationType
{
    /// <summary>A language-dependent type: the mounting-type texts.</summary>
    LanguageDependentInformationMounting = LanguageDependentInfoTypes.MountingType,
    UpdateGUID = InfoTypes.UpdateGUID,
    ParentID = 102
}

public enum InformationTyp
{
    InformationTypeInformation = InfoTypes.UpdateGUID,
    /// <summary>A language-dependent type: the application link of an article.</summary>
    LS_Application = LanguageDependentInfoTypes.ApplicationLink,
    LS_activeInLUMsearch = 103
}

/// <summary>Values of Information.DialDefined besides 0 (user) and 1 (Dial).</summary>
public enum InformationDefinedType
{
    Automatic = 2
}

/// <summary>Content of the Status information (type 8) of a deleted node.</summary>
public enum DeletedStatusCodes
{
    NotExist = 0
}

public enum StatusTypes
{
    Deleted = DeletedStatusCodes.NotExist
}

public enum StatusInfoTypes
{
    Deleted = DeletedStatusCodes.NotExist
}

/// <summary>Bits of _ArticleStatus.ArticleStatusID.</summary>
[Flags]
public enum ArticleStatus
{
    Deleted = 16,
    Rejected = 32
}
