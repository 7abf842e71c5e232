namespace FenveLor.HelperClasses;

/// <summary>
/// Criteria a user can filter elements by.
/// </summary>
public enum FilterType
{
    Name,
    Level,
    FamilyType,
    Material,
    Visible,
    LineNumber,
    IFC
}

/// <summary>
/// Member names may be used as transaction labels, so renaming one changes the text shown in
/// Revit's undo list.
/// </summary>
public enum TransactionNames
{
    CreateColumnGrid,
    CreateWallFree,
    CreateFloor,
    CreateLevel,
    DeleteLevel,
    Level,
    Boundary,
    AssignFloor
}

public enum ConnectionMode
{
    Auto,
    Manual,
    Insert
}

public enum ElementModifyMode
{
    /// <summary>
    ///     Angle
    /// </summary>
    Angle,

    /// <summary>
    ///     XOffset
    /// </summary>
    XOffset,

    /// <summary>
    ///     YOffset
    /// </summary>
    YOffset,

    /// <summary>
    ///     ZOffset
    /// </summary>
    ZOffset,

    /// <summary>
    ///     Length
    /// </summary>
    Length,

    /// <summary>
    ///     Height
    /// </summary>
    Height,

    /// <summary>
    ///     ZJustification
    /// </summary>
    ZJustification
}

/// <summary>
/// Vertical reference for placing a beam against its path; Origin keeps the section's own insertion
/// point.
/// </summary>
public enum BeamJustification
{
    Origin,
    Top,
    Center,
    Bottom
}
