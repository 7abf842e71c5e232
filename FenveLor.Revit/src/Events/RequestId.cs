namespace FenveLor.Events;

/// <summary>
/// Identifies the work passed from a window to the Revit-side handler. The handler may depend on
/// the numeric order, so new members belong at the end rather than in between.
/// </summary>
public enum RequestId
{
    /// <summary>
    ///     None
    /// </summary>
    None,

    /// <summary>
    ///     GenerateColumnGrid
    /// </summary>
    GenerateColumnGrid,

    /// <summary>
    ///     UpdateElement
    /// </summary>
    UpdateElement,

    /// <summary>
    ///     ViewSelectedElements
    /// </summary>
    ViewSelectedElements,

    /// <summary>
    ///     FlipWalls
    /// </summary>
    FlipWalls,

    /// <summary>
    ///     DeleteSelectedElements
    /// </summary>
    DeleteSelectedElements,

    /// <summary>
    ///     Tranceperancy
    /// </summary>
    Tranceperancy,

    /// <summary>
    ///     AutoFit
    /// </summary>
    AutoFit,

    /// <summary>
    ///     ChangeElementColor
    /// </summary>
    ChangeElementColor,

    /// <summary>
    ///     ReplaceSelectedElements
    /// </summary>
    ReplaceSelectedElements,

    /// <summary>
    ///     CreateFromAcad
    /// </summary>
    CreateFromAcad,

    /// <summary>
    ///     CreateFromAcadBatch
    /// </summary>
    CreateFromAcadBatch,

    /// <summary>
    /// Carries no summary unlike its neighbours; kept in place because inserting or removing a
    /// member shifts every later value.
    /// </summary>
    CreateFromAcadBatchDEL,

    /// <summary>
    ///     GenerateElements
    /// </summary>
    GenerateElements,

    /// <summary>
    ///     CreateTee
    /// </summary>
    CreateTee,

    /// <summary>
    ///     CreateElbow
    /// </summary>
    CreateElbow,

    /// <summary>
    ///     CreateCross
    /// </summary>
    CreateCross,

    /// <summary>
    ///     CreateReducer
    /// </summary>
    CreateReducer,

    /// <summary>
    ///     CreatePipe
    /// </summary>
    CreatePipe,

    /// <summary>
    ///     ExtendPipe
    /// </summary>
    ExtendPipe,

    /// <summary>
    ///     CreateEquipment
    /// </summary>
    CreateEquipment,

    /// <summary>
    ///     CreateCoupling
    /// </summary>
    CreateCoupling,

    /// <summary>
    ///     CreateCap
    /// </summary>
    CreateCap,

    /// <summary>
    ///     CreateValve
    /// </summary>
    CreateValve,

    /// <summary>
    ///     CreateFlange
    /// </summary>
    CreateFlange,

    /// <summary>
    ///     LoadSymbol
    /// </summary>
    LoadSymbol,

    /// <summary>
    ///     AddCreatedSymbol
    /// </summary>
    AddCreatedSymbol,

    /// <summary>
    ///     Flip Fitting
    /// </summary>
    FlipFitting,

    /// <summary>
    /// Spelling is part of the name; renaming it breaks every reference and any place it is matched
    /// by text.
    /// </summary>
    LoadFamilySysmbols,

    /// <summary>
    ///     LoadFamilySysmbolsMap
    /// </summary>
    LoadFamilySysmbolsMap,

    /// <summary>
    ///     CreateInstances
    /// </summary>
    CreateInstances,

    /// <summary>
    ///     GenerateRevitGeometry
    /// </summary>
    GenerateRevitGeometry,

    /// <summary>
    ///     CreateFromGeometry
    /// </summary>
    CreateFromGeometry,

    /// <summary>
    ///     CreateFromGeometryAll
    /// </summary>
    CreateFromGeometryAll,

    /// <summary>
    ///     CreateInstancesAll
    /// </summary>
    CreateInstancesAll,

    /// <summary>
    ///     DeleteImportedElements
    /// </summary>
    DeleteImportedElements,

    /// <summary>
    ///     ApplyColorInVew
    /// </summary>
    ApplyColorInVew,

    /// <summary>
    ///     ManualConnection
    /// </summary>
    ManualConnection,

    /// <summary>
    ///     AutoConnection
    /// </summary>
    AutoConnection,

    /// <summary>
    ///     ReplacePipeSize
    /// </summary>
    ReplacePipeSize,

    /// <summary>
    ///     GenerateNewType
    /// </summary>
    GenerateNewType,

    /// <summary>
    ///     Rotate Fitting
    /// </summary>
    RotateFitting,

    /// <summary>
    ///     Load fittings
    /// </summary>
    LoadFamilySysmbols_Route,

    /// <summary>
    ///     Auto Route Pipe
    /// </summary>
    AutoRoutePipe,

    /// <summary>
    ///     Updated color and transperancy to element type and add color to material
    /// </summary>
    UpdateChangedElementTypes
}
