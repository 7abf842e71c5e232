/*
 * Shared enumerations that classify geometry (surfaces, curves, faces, extrusion methods), steel
 * and structural member kinds, exported and imported entity kinds, shared-parameter binding
 * outcomes and IFC length units. SurfaceType, ExportCurveType, ExportFaceType, BasedType and
 * CEType give explicit integer values. Their numbers therefore don't depend on declaration order,
 * and a new member needs its own unused value. The other enums number their members from zero in
 * the order declared, so inserting a member in the middle shifts every later integer.
 */
namespace FenveLor.Models;

public enum SurfaceType
{
    Sphere = 0,
    Cylinder = 1,
    Cone = 2,
    Torus = 3,
    Plane = 4,
    Curve = 5,
    HalfCylinder = 6,
    None = 7 // An element that doesn't contain any surface,  physical arc
}

public enum ExtrudeType
{
    Extrude,
    Sweep,
    Revolve,
    Loft
}

public enum SteelShapeType
{
    W,
    C,
    WT,
    S,
    ST,
    L,
    LU,
    M,
    MC,
    MT,
    PIPE,
    HSSREC,
    HSSROUND,
    HSSSQUARE,
    HP,
    LG_Z,
    LG_C,
    LG_J,
    LG_HC,
    LG_FC,
    LG_A,
    LG_STUD
}

public enum RevmoObjectType
{
    Wall,
    Column,
    Beam,
    Floor
}

public enum StructType
{
    Column,
    Beam,
    Column_LG,
    Beam_LG,
    Connection
}

/// <summary>
/// INVALID is the zero value, so an unset ElementSpecType field reads as INVALID.
/// </summary>
public enum ElementSpecType
{
    INVALID,
    CrossSection,
    FamilyNative,
    FamilyMesh,
    InstanceNative,
    InstanceMesh
}

/// <summary>
/// Invalid is first, so default(ExportedEntityType) is Invalid rather than a real entity kind.
/// </summary>
public enum ExportedEntityType
{
    Invalid,
    Line,
    Arc,
    Circle,
    Ellipse,
    Text,
    Dimension,
    Solid3D,
    Pipe,
    PipeFitting,
    PipeSupport,
    Connector,
    Equipment,
    Instrument,
    PID,
    PlntStructuralMember,
    PlntSteelEntity,
    PlntFooting,
    PlntPlate,
    TALRINOEntity,
    ADTEntity,
    LK7Grid,
    LK7Member,
    LK7ImportedMember,
    LK7CustomMember,
    BlockReference,
    IsogenSphereSymbol,
    IsoSphereSymbol,
    StructureStep,
    SubDMesh,
    Face,
    Polyline, // RapidSteel Custom Member
    StructureGrid, //Revit grid
    WallFoundation,
    PL3Boundary,
    Region, //GraphicCollection Region
    Surface, //GraphicCollection Surface
    Point,
    PolyFaceMesh
}

public enum CylinderDirection
{
    BasisX,
    BasisY,
    BasisZ
}

public enum ExportACADType
{
    line,
    arc,
    circle,
    ellipse,
    text,
    pline,
    grid,
    dim,
    frame,
    element
}

public enum ExportCurveType
{
    Point = 0,
    Line = 1,
    Arc = 2,
    Circle = 3,
    Ellipse = 4,
    CylindricalHelix = 5,
    NurbSpline = 6,
    HermiteSpline = 7,
    PolyLine = 8,
    Truss = 9
}

public enum ExportFaceType
{
    CylindricalFace = 0,
    ConicalFace = 1,
    HermiteFace = 2,
    RevolvedFace = 3,
    RuledFace = 4,
    PlanarFace = 5
}

/// <summary>
/// eAlreadyBound is the zero value, so default(BindSharedParamResult) reads as already bound, not
/// as failed.
/// </summary>
public enum BindSharedParamResult
{
    eAlreadyBound,
    eSuccessfullyBound,
    eWrongParamType,
    eWrongBindingType,
    eFailed
}

public enum BasedType
{
    Point = 0,
    Line = 1
}

public enum CEType
{
    /// <summary>
    ///     Line
    /// </summary>
    Line = 0,

    /// <summary>
    ///     Arc
    /// </summary>
    Arc = 1,

    /// <summary>
    ///     Circle
    /// </summary>
    Circle = 2,

    /// <summary>
    ///     Text
    /// </summary>
    Text = 3,

    /// <summary>
    ///     Ellipse
    /// </summary>
    Ellipse = 4,

    /// <summary>
    ///     Polyline
    /// </summary>
    Polyline = 5,

    /// <summary>
    ///     Family
    /// </summary>
    Family = 6,

    /// <summary>
    ///     Grid
    /// </summary>
    Grid = 7,

    PropertyLine = 8,

    /// <summary>
    /// None is last at 9, so any value from 0 to 8 is a real curve element kind.
    /// </summary>
    None = 9
}

public enum IFCUnits
{
    Metre,
    Centimetre,
    Millimetre,
    Foot,
    Inch
}
