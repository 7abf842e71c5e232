/*
 * Groups the enumerations shared across the helper code. Each starts at zero unless set otherwise,
 * so a default-initialized field or an unset value falls on the first member. Members without
 * explicit numbers take consecutive values in declaration order.
 */
namespace FenveLor.HelperClasses
{
    public enum CEExtrudeType
    {
        Extrude = 0, // default
        /// <summary>
        /// Revlove is 1 here while ExtrudeType.Revolve is 2, so converting between the two enums
        /// through their integer values changes the meaning.
        /// </summary>
        Revlove = 1
    }   
    public enum CEType
    {
        Line = 0, // default
        Arc,
        Circle,
        Text,
        Ellipse,
        Polyline,
        Family,
        Grid,
        PropertyLine,
        Level,
        CustomFamily,
        /// <summary>
        /// None sits before StickFrame, so None is 11 and StickFrame is 12; adding a member before
        /// None renumbers both, which matters anywhere these values are kept as integers.
        /// </summary>
        None,
        StickFrame
    }
    public enum ConnectionMode
    {
        Auto = 0, // default
        Manual,
        Insert
    }

    public enum Linko7Units
    {
        L7U_M, // default
        L7U_CM,
        L7U_MM,
        L7U_FT,
        L7U_IN,
        L7U_KM,
        L7U_ML
    }
    public enum PlaneType
    {
        XY = 0,
        XZ = 1,
        YZ = 2
    }
    public enum ExportedEntityType
    {
            /// <summary>
            /// Invalid takes 0, so an unset value reads as Invalid, and Line here is 1 unlike
            /// CEType.Line, which is 0.
            /// </summary>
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
          Polyline,
          StructureGrid,
          WallFoundation,
          PL3Boundary,
          Region,
          Surface,
          Point,
          PolyFaceMesh
    }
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
  public enum ExtrudeType { Extrude, Sweep, Revolve, Loft }

    public enum REVUnits
    {
        /// <summary>
        /// Numbers are fixed from 0 to 4, so casting an int outside that range yields an unnamed
        /// value rather than an error.
        /// </summary>
        Meter= 0,
        Centimeter= 1,
        Millimeter= 2,
        Foot= 3,
        Inch= 4
    }

    public enum StickFrameMemberType
    {
        sfColumn,
        sfBeam,
        sfBrace,
        sfWall,
        sfFooting,
        sfPile
    }

    public enum StructuralSectionShape
    {
  /// <summary>
  /// Every member has an explicit number from 0 to 33, so reordering them keeps each value fixed.
  /// </summary>
  Invalid = 0,
  NotDefined = 1,
  RectangleParameterized = 2,
  PipeStandard = 3,
  IParallelFlange = 4,
  ISlopedFlange = 5,
  IWideFlange = 6,
  CParallelFlange = 7,
  CSlopedFlange = 8,
  LAngle = 9,
  RectangularBar = 10,
  RoundBar = 11,
  RectangleHSS = 12,
  RoundHSS = 13,
  IWelded = 14,
  ISplitParallelFlange = 15,
  ISplitSlopedFlange = 16,
  StructuralTees = 17,
  CProfile = 18,
  CProfileWithLips = 19,
  CProfileWithFold = 20,
  LProfile = 21,
  LProfileWithLips = 22,
  ZProfile = 23,
  ZProfileWithLips = 24,
  SigmaProfile = 25,
  SigmaProfileWithLips = 26,
  SigmaProfileWithFold = 27,
  UserDefined = 28,
  ConcreteRectangle = 29,
  ConcreteRectangleCut = 30,
  ConcreteT = 31,
  ConcreteCross = 32,
  ConcreteRound = 33
}

    public enum StructuralMaterialType
    {
        Undefined,
        Steel,
        Concrete,
        Wood,
        Other,
        PrecastConcrete,
        Generic,
        Aluminum
  }
    public enum InsertionOption
    {
        Door,
        FrameColumn,
        Footing,
        FrameBeamSystem,
        FrameBeam,
        FrameWall,
        Column
    }
    public enum StickFrameMemberLineType
    {
        sflLine,
        sflArc,
    }
    /// <summary>
    /// The Revit element categories the shared data names (Revit's own enum is not available here).
    /// </summary>
    public enum BuiltInCategory
    {
        /// <summary>
        /// Neither member is 0, so default(BuiltInCategory) is a value with no name, and INVALID
        /// has to be assigned explicitly rather than relied on as the default.
        /// </summary>
        INVALID = -1,
        OST_Columns = -2000100
    }
}
