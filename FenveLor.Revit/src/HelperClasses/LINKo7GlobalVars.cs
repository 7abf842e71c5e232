/*
 * Per-document working state: LINKo7CurrentGlobalVars.Update creates one instance per document
 * title and reuses it when that title is seen again. It therefore keeps the chosen Revit types,
 * family symbols, picked points, offsets, colors and shared-folder bookkeeping separate for each
 * open model. Fields without initializers take the C# defaults (null, zero, false), so readers
 * must expect unset values. Each instance creates its own ExternalEvent on construction, but every
 * instance shares one static RequestHandler.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace FenveLor.HelperClasses
{
    internal class LINKo7GlobalVars
    {
        internal FenveLor.ViewModels.TVNode tvn;
        internal TransactionNames TransName;
        internal ConnectionMode connectionMode;
        internal ElementModifyMode _ElementModifyMode;
        internal int menumode;
        internal WallType wallType;
        internal FloorType floorType;
        internal StairsType stairsType;
        internal StructuralConnectionHandlerType connectionType;
        internal bool _bSync;
        internal Level _Level;
        internal PipingSystemType _pipingSystemType;
        internal PipeType _PipeType;
        internal FamilySymbol _ReducerSymbol;
        internal FamilySymbol _TeeSymbol;
        internal FamilySymbol _CrossSymbol;
        internal FamilySymbol _CapSymbol;
        internal FamilySymbol _ElbowSymbol;
        internal FamilySymbol _CouplingSymbol;
        internal FamilySymbol _PipeFitting;
        internal FamilySymbol _MechanicalSymbol;
        internal FamilySymbol _ValveSymbol;
        internal FamilySymbol _ValveSymbol_Ball;
        internal FamilySymbol _ValveSymbol_Globe;
        internal FamilySymbol _ValveSymbol_Gate;
        internal FamilySymbol _ValveSymbol_Plug;
        internal FamilySymbol _ValveSymbol_Butterfly;
        internal FamilySymbol _ValveSymbol_Check;
        internal FamilySymbol _FlangeSymbol;
        internal bool SymbolWasSet;
        internal StairsType DefstairsType;
        internal WallType DefwallType;
        internal int iCounter;
        internal bool IsConnected;
        internal FloorType DeffloorType;
        internal StructuralConnectionHandlerType DefconnectionType;
        internal bool bDuplicateContinue;
        internal bool IsFilterOn;
        internal ElementId m_SeclectedId;
        internal bool IsFoundationSlab;
        internal bool IsBearingFooting;
        internal int R;
        internal int G;
        internal int Transparency;
        internal double m_dRotationAngle;
        internal double WallHeight;
        internal double WallLength;
        internal double XOffset;
        internal double YOffset;
        internal double ZOffset;
        internal double TempDia;
        internal int ZJustify;
        internal XYZ Pt1;
        internal XYZ Pt2;
        internal XYZ StartPt;
        internal Curve curve;
        internal FamilySymbol familyType;
        internal RebarBarType rebarBarType;
        internal RebarShape rebarShape;
        internal RebarHookType rebarHookType;
        internal FamilySymbol connectionTypeSymbol;
        internal bool bMessageDisplayed;
        internal bool bMessageFromImport;
        /// <summary>
        /// The defaults are Foot for the model and Inch for exchange. Update changes the model
        /// value for metric models.
        /// </summary>
        internal FenveLor.Models.IFCUnits _IFCUnitsRevit = FenveLor.Models.IFCUnits.Foot;
        internal FenveLor.Models.IFCUnits _IFCUnits = FenveLor.Models.IFCUnits.Inch;
        internal FenveLor.Models.ElementDataFile _ElementDataFile = new FenveLor.Models.ElementDataFile();
        internal FenveLor.Models.ExportFile _ExportFile = new FenveLor.Models.ExportFile();
        internal BeamJustification beamJustification = BeamJustification.Center;
        /// <summary>
        /// A HashSet, so adding an identifier already present has no effect; the parallel ElementId
        /// list keeps duplicates and order.
        /// </summary>
        internal HashSet<string> PASSEDUIDS = new HashSet<string>();
        internal List<ElementId> PASSEDUIDS_ElementIds = new List<ElementId>();
        internal List<Level> FrameLevels = new List<Level>();
        internal IEnumerable<Segment> segments = new List<Segment>();
        internal List<Autodesk.Revit.DB.MEPSize> _MEPSizes = new List<Autodesk.Revit.DB.MEPSize>();
        internal List<string> LiveSharedFileCounter = new List<string>();
        internal List<string> LiveSharedFileCounterDEL = new List<string>();
        internal List<string> LiveSharedBatchFiles = new List<string>();
        internal List<string> LiveSharedBatchFilesDEL = new List<string>();
        /// <summary>
        /// Runs during construction of every instance. Static initializers complete before any
        /// instance field initializer, so _handler already exists here even though it is declared
        /// below.
        /// </summary>
        private ExternalEvent _exEvent = ExternalEvent.Create(_handler);
        /// <summary>
        /// Update fills this with the SharedLINKo7 folder under the user's application-data folder,
        /// creating that folder if needed, each time the document is made current.
        /// </summary>
        internal string SharedFolder = "";
        internal string ActiveSharedFolder = "";
        internal bool _bOnePoint = true;
        internal List<ElementId> m_SeclectedIds = new List<ElementId>();
        /// <summary>
        /// Starts at -1, unlike the other integer fields, which default to zero.
        /// </summary>
        internal int VisibilityMode = -1;
        internal IList<Element> m_SelectedObjects = new List<Element>();
        /// <summary>
        /// With R, G and Transparency defaulting to zero, a new instance's color starts as R 0, G
        /// 0, B 255.
        /// </summary>
        internal int B = 255;
        internal List<int> clrRx = new List<int>();
        internal List<int> clrGx = new List<int>();
        internal List<int> clrBx = new List<int>();
        internal string ProtocolID = "";
        internal List<string> SelectedGridNames = new List<string>();
        internal string Symbol = "";
        /// <summary>
        /// Defaults to 1.0, so multiplying by it leaves values unchanged until it is set.
        /// </summary>
        internal double UnitMultiplier = 1.0;
        internal IList<Element> m_ProfileElements = new List<Element>();

        /// <summary>
        /// All setup happens in the field initializers, including creating the ExternalEvent.
        /// </summary>
        public LINKo7GlobalVars()
        {
        }

        /// <summary>
        /// Static, so one handler serves the ExternalEvent of every instance.
        /// </summary>
        private static FenveLor.Events.RequestHandler _handler = new FenveLor.Events.RequestHandler();
    }
}
