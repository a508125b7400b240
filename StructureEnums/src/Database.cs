namespace StructureEnums;

public enum DatabaseTypes
{
    MSAccess2000,
    MSSQLServer,
    PostgreSQL
}

public enum DbCommandTypeResult
{
    Inserted,
    Updated
}

/// <summary>Events written to the database log.</summary>
public enum LoggingEvent
{
    NoChanges,
    DataBaseConverted,
    NEW_ARTICLE,
    DC_OPTIONAL_EQ
}

/// <summary>Values of DBAEventArgs.MessageCode.</summary>
public enum OperationCodes
{
    OperationDebug = 1,
    Error = 2,
    ReferenceNotFoundError = 3
}

/// <summary>Slots of RepositoryStorage.ObjectCacheStats.</summary>
public enum CacheAction
{
    Retrieve = 0,
    Add = 1
}

/// <summary>Slots of RepositoryStorage.ObjectCacheStats, as the filter repository names them.</summary>
public enum CatalogueCacheStats
{
    Retrieves = 0,
    Consults = 1
}
