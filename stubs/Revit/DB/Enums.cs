// Revit API stand-in: the DB enumerations the plug-in names (only the members it uses).
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Ceilings = -2000038, OST_Columns = -2000100, OST_Doors = -2000023, OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010, OST_DuctTerminal = -2008013, OST_Floors = -2000032, OST_Furniture = -2000080,
        OST_GenericModel = -2000151, OST_Levels = -2000240, OST_Materials = -2000700, OST_MechanicalEquipment = -2001140,
        OST_PipeAccessory = -2008055, OST_PipeCurves = -2008044, OST_PipeFitting = -2008049, OST_Planting = -2001360,
        OST_RailingTopRail = -2000171, OST_Ramps = -2000180, OST_Rebar = -2009000, OST_RebarShape = -2009001,
        OST_Roofs = -2000035, OST_Stairs = -2000120, OST_StairsRailing = -2000126, OST_StairsRailingRail = -2000127,
        OST_StructConnections = -2009030, OST_StructuralColumns = -2001330, OST_StructuralFoundation = -2001300,
        OST_StructuralFraming = -2001320, OST_StructuralTruss = -2001336, OST_Views = -2000279, OST_Walls = -2000011,
        OST_Windows = -2000014, OST_Grids = -2000220, OST_Lines = -2000051, OST_TextNotes = -2000300,
        OST_PipeSegments = -2008048, OST_PipingSystem = -2008043, OST_DuctSystem = -2008015, OST_Connector = -2001500,
        OST_SharedBasePoint = -2001271,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        CONNECTOR_RADIUS_PARAM = -1114001, CURVE_ELEM_LENGTH = -1004005, ELEM_TYPE_PARAM = -1002052,
        FAMILY_BASE_LEVEL_OFFSET_PARAM = -1001108, FAMILY_BASE_LEVEL_PARAM = -1001107, FAMILY_TOP_LEVEL_OFFSET_PARAM = -1001110,
        FAMILY_TOP_LEVEL_PARAM = -1001109, FAMILY_WIDTH_PARAM = -1001300, RBS_DUCT_FITTING_FLOW_CONFIGURATION_PARAM = -1140320,
        RBS_PIPE_DIAMETER_PARAM = -1140230, RBS_PIPE_FLOW_DIRECTION_PARAM = -1140242, ROTATION_ANGLE = -1140000,
        SLAB_BOTTOM_OFFSET = -1001903, STRUCTURAL_BEAM_END_ELEVATION = -1001539, STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM = -1001532,
        STRUCTURAL_BEAM_END_LEVEL_PARAM = -1001531, STRUCTURAL_BEND_DIR_ANGLE = -1001413, STRUCTURAL_FRAMING_CUT_PLANE_OFFSET = -1001540,
        WALL_ATTR_HEIGHT_PARAM = -1001014, WALL_USER_HEIGHT_PARAM = -1001305,
    }

    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }
    public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }
    public enum ViewFamily { Invalid = 101, ThreeDimensional = 102, FloorPlan = 109, StructuralPlan = 113 }
    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }
    public enum ElementTypeGroup { TextNoteType = 3 }
    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Pending = 4, Error = 5, Proceed = 6 }
    public enum FailureSeverity { None = 0, Warning = 1, Error = 2, DocumentCorruption = 3 }
    public enum FailureProcessingResult { Continue = 0, ProceedWithRollBack = 1, ProceedWithCommit = 2, WaitForUserInput = 3 }
}
