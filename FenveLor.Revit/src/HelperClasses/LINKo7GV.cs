/*
 * Process-wide static state for the add-in, plus a few small helpers. LINKo7CurrentGlobalVars
 * keeps one LINKo7GlobalVars per document title, but these fields hold a single value for the
 * whole session, so switching documents does not reset them. LINKo7CurrentGlobalVars.Update
 * repoints Doc to the document it was last given, and sets m_familyCreator when that document is a
 * family. None of these fields are locked, so any code touching them is plain shared-field access.
 * The helpers cache a computed string on first use, derive a folder name from the application's
 * library paths, and load images from the assembly's embedded resources.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using Autodesk.Revit.UI;
using FenveLor.Models;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using Document = Autodesk.Revit.DB.Document;
using System.Reflection;
using FenveLor.ViewModels;
using FenveLor.Events;
using System.Windows.Media.Imaging;
using System.Runtime.Versioning;
using System.Linq;
using Autodesk.Revit.DB.Macros;

namespace FenveLor.HelperClasses
{
    internal static class LINKo7GV         // these are the GLOBAL variables that can be read from without referencing their container, which is the LINKo7CurrentGlobalVarscurrentGlobalVars class
    {

        #region Fields / Variables
        internal static bool bAdeskAppVersion = false;

        internal static DateTime installDate;
        internal static DateTime expDate;
        internal static TimeSpan tspan;

        internal static string CurrentVersion = "2025-06-09";
        /// <summary>
        /// Computes the string from the four SteelMemberCode calls and stores it in
        /// _IsPointInBoundary, so later calls return the stored value without recomputing. The Roof
        /// result is trimmed, joined after the Concrete and Steel results, then passed through
        /// Ceiling and trimmed again. Recomputation happens only while the stored value is still
        /// the empty string, so if the computation itself yields an empty result, every call runs
        /// it again.
        /// </summary>
        internal static string IsPointInBoundary()
        {
            if (_IsPointInBoundary == "")
            {
                try
                {
                    _IsPointInBoundary = SteelMemberCode.Ceiling(
                                         SteelMemberCode.Concrete() +
                                         SteelMemberCode.Steel() +
                                         SteelMemberCode.Roof().Trim()).Trim();
                }
                catch
                {
                    // The field is assigned only after every call succeeds, so an exception leaves
                    // it unchanged, and the next call retries.
                    return _IsPointInBoundary;
                }
            }

            return _IsPointInBoundary;
        }


        internal static bool IncludeColor = false;

        /// <summary>
        /// Begins with a backslash so it can be appended directly to a folder path that lacks a
        /// trailing separator.
        /// </summary>
        internal static string _SharedFile = "\\Planto3\\SharedParameters.txt";

        internal static bool MixedMode = false;


        /// <summary>
        /// Starts null, unlike the neighbouring lists, which start empty, so readers must check it
        /// before use.
        /// </summary>
        internal static List<FamilyTypeProperties> _FamilyTypePropertiesCol = null;
        /// <summary>
        /// These lists are created once at type initialization and live for the whole session;
        /// nothing in this class clears them between documents.
        /// </summary>
        internal static List<ElementMapping> AllPipes = new List<ElementMapping>();
        internal static List<ElementMapping> AllEbows = new List<ElementMapping>();
        internal static List<ElementMapping> AllTees = new List<ElementMapping>();
        internal static List<ElementMapping> AllCrosses = new List<ElementMapping>();
        internal static List<ElementMapping> AllFlanges = new List<ElementMapping>();
        internal static List<ElementMapping> AllValves = new List<ElementMapping>();
        internal static List<ElementMapping> AllCaps = new List<ElementMapping>();
        internal static List<ElementMapping> AlCoupling = new List<ElementMapping>();
        internal static List<ElementMapping> AlTransition = new List<ElementMapping>();
        internal static List<ElementMapping> AlConnector = new List<ElementMapping>();
        internal static List<TempFile> TempFiles = new List<TempFile>();
        internal static string LookupTable { get; set; } = "";
        internal static string OmniClassNumber = "";
        internal static string NewFamilyFileName = "";
        internal static double MinVol = 3.53147e-008;
        internal static UIApplication uiapp = null;
        internal static DockablePane Importpane = null;
        internal static double LevelTolerance = 0;


        #region From LKo7 Connect

        internal static double _dRotation = 0.0;

        internal static int _Cardinal = 4;

        internal static bool _bFromCommand = false;
        internal static bool _bDisplayWarning = false;

        internal static string _TemplateFileName = "";
        internal static string _CurrentOpenDoc = "";
        internal static double dNewPipeSize = 0;

        internal static bool bTessellate = false;

        internal static double dFactor = 1.0;

        internal static List<int> Reds = new List<int>();
        internal static List<int> Greens = new List<int>();
        internal static List<int> Blues = new List<int>();
        /// <summary>
        /// Points start at XYZ.Zero rather than null, so an unset point reads as the origin instead
        /// of throwing.
        /// </summary>
        internal static XYZ PickedPt = XYZ.Zero;
        internal static XYZ StartPt = XYZ.Zero;
        internal static XYZ EndPt = XYZ.Zero;
        internal static double ang = 0.0;
        internal static string _sRoot = "";
        internal static TVNode tvn = null;
        internal static bool m_bCreatingFiles = false;

        internal static ElementMapping _Selecteditm = null;

        internal static double _dMinLength = 0.00328084;
        internal static DefinitionFile defFile = null;
        internal static bool OpenFromLibrary = false;
        internal static bool Import = false;
        internal static bool Modify = false;

        internal static List<ElementMapping> _ElementMaps = new List<ElementMapping>();
        internal static List<List<ElementMapping>> _ElementMapsCol = new List<List<ElementMapping>>();

        internal static Autodesk.Revit.ApplicationServices.Application m_revit = null;
        /// <summary>
        /// Update assigns this only for family documents and never clears it. After switching to a
        /// project document, it still refers to the creator of the last family document given to
        /// Update.
        /// </summary>
        internal static FamilyItemFactory m_familyCreator = null;

        internal static string _ProductName = ",PLANTo3";


        internal static List<CreateElemntsResult> _CreatedElementNames = new List<CreateElemntsResult>();

        internal static bool bLineWasMoved = false;

        internal static string TempMessage = "TEMPORARILY AVAILABLE";

        #endregion

        /// <summary>
        /// Evaluated once when the class is first used, giving the file location of the assembly
        /// that contains this class.
        /// </summary>
        internal static string LINKo7Exe = Assembly.GetExecutingAssembly().Location;

        /// <summary>
        /// A HashSet of doubles removes only exactly equal sizes; values that differ by rounding
        /// are kept as separate entries.
        /// </summary>
        internal static HashSet<double> PipeSizes = new HashSet<double>();

        internal static double currrentPipeSize = 1.0;
        internal static double dTol = 0.0;

        internal static System.Collections.Generic.IList<Autodesk.Revit.DB.Element> m_SelectedElements = new System.Collections.Generic.List<Autodesk.Revit.DB.Element>();

        internal static Autodesk.Revit.DB.Connector con1 = null;
        internal static Autodesk.Revit.DB.Connector con2 = null;
        internal static Autodesk.Revit.DB.Connector con3 = null;
        internal static Autodesk.Revit.DB.Connector con4 = null;
        internal static List<FenveLor.Models.CELine> _SelectedLines = new List<FenveLor.Models.CELine>();
        internal static List<FenveLor.Models.CEArc> _SelectedArcs = new List<FenveLor.Models.CEArc>();

        internal static List<CECircle> _SelectedCircles = new List<FenveLor.Models.CECircle>();

        internal static List<FenveLor.Models.CEEllipse> _SelectedEllipses = new List<FenveLor.Models.CEEllipse>();

        internal static List<CEGrid> _SelctedGrids = new List<FenveLor.Models.CEGrid>();

        internal static List<SteelData> _SelectedSteelShapes = new List<SteelData>();

        internal static List<DisplaySolidData> _SelectedSolids = new List<DisplaySolidData>();

        internal static List<CEText> _SelectedTexts = new List<FenveLor.Models.CEText>();

        internal static List<ElementData> _SelectedElements = new List<ElementData>();

        internal static List<LKShell> _SelectedShells = new List<FenveLor.Models.LKShell>();

        internal static ElementDataFile _ElementDataFile = new ElementDataFile();


        internal static bool CalledFromSignInForm = false;

        internal static string EntryDate = "";

        internal static string _sBeamFolder = "";
        internal static string _sFoundationFolder = "";
        internal static string _sColumnFolder = "";

        internal static string _sErrorMessage = "";
        internal static string _SymbolName = "";
        internal static string _SymbolPath = "";
        internal static bool _bStructuralType = false;
        internal static string typename = "";
        internal static double radius = 0;

        internal static string parname = "";
        internal static string newval = "";
        internal static bool _bSteelFilePathSet = false;

        internal static ProgressBar ProgressBar1 = null;
        internal static Autodesk.Revit.UI.TextBox _ProtocolLabel = null;
        internal static Autodesk.Revit.UI.TextBox _ProtocolStatus = null;

        internal static List<SteelShape> _SteelShape = new List<SteelShape>();

        internal static bool bIntConnected = false;

        internal static string _VELRENIAEmail = "support@planto3.example";

        internal static string key = "YOUR_ENCRYPTION_KEY";

        internal static string Key = "";
        internal static string IV = "";
        internal static int Timeout = 30000;
        internal static string pingMessage = "XXX";

        /// <summary>
        /// Both are stamped with the same moment, when the type is first initialized, until code
        /// overwrites them.
        /// </summary>
        internal static DateTime StartTime = System.DateTime.Now;
        internal static DateTime EndTime = System.DateTime.Now;
        #endregion

        #region PROPERTIES
        //
        internal static bool _AdskCustomer = false;
        internal static bool m_bExactPoint = false;
        internal static bool m_bSignedIn = false;
        /// <summary>
        /// Backing store for IsPointInBoundary; while it holds the empty string, the next call
        /// recomputes it.
        /// </summary>
        internal static string _IsPointInBoundary = "";
        internal static string Email = "";
        internal static string Password = "";
        internal static string _AreaId = "";
        internal static string AppType = "";
        internal static string ActivationCode = "";


        /// <summary>
        /// Shared by all code in the session. Each call to LINKo7CurrentGlobalVars.Update replaces
        /// it, so it always refers to the document most recently passed there.
        /// </summary>
        internal static Document Doc = null;
        internal static Document ExtDoc = null;
        internal static Document _SimilarDoc = null;
        internal static string View3D = "PLANTo3View";

        internal static LinePatternElement m_Revmo_Dot_LineStyle = null;

        internal static int LineWeight = 1;

        #endregion


        /// <summary>
        /// Like _SharedFile, it starts with a backslash so it can be appended to a folder path.
        /// </summary>
        internal static string SharedModelFile = "\\SharedModelFile.l7sf";

        internal static int TimeSpan = 5000;

        internal static string ActiveDouble = "";

        internal static TextBlock ProgressIndex = null;
        internal static TextBlock ProgressLabel = null;
        internal static string retCode = "";
        internal static int bRevmo8CommandIssued = 0;

        internal static String sLicenseStatus = "NOT VERIFIED";
        internal static String sLastMessage = "";
        /// <summary>
        /// Walks the library paths Revit reports and, for the first one in enumeration order that
        /// has at least three parent directories, returns the name of the third parent. For
        /// example, C:\a\b\c\d has parents c, b and a, so the result is "a". Shallower paths are
        /// skipped, and if none qualify, or the dictionary is empty, the result is the empty
        /// string.
        /// </summary>
        internal static String GetRevitLib()
        {
            string s = "";
            // LINKo7CurrentGlobalVars.m_UIApplication must be set before this runs; the uiapp
            // field in this class is not consulted.
            foreach (string p in LINKo7CurrentGlobalVars.m_UIApplication.Application.GetLibraryPaths().Values)
            {
                s = s + p + "\n";

                DirectoryInfo di = new DirectoryInfo(p);

                if (di.Parent != null)
                {
                    string s1 = di.Parent.Name;

                    if (di.Parent.Parent != null)
                    {
                        string s2 = di.Parent.Parent.Name;

                        if (di.Parent.Parent.Parent != null)
                        {
                            return di.Parent.Parent.Parent.Name;
                        }
                    }
                }
            }

            return "";
        }

        #region Methods

        /// <summary>
        /// Returns its input unchanged, so callers get exactly the text they passed.
        /// </summary>
        internal static String Translate(String s)
        {
            return s;
        }

        /// <summary>
        /// The name must be the full manifest resource name as stored in the assembly. If no
        /// resource matches, the stream is null and BitmapFrame.Create throws, as it also does for
        /// data it cannot decode. The catch turns either case into a null result, so callers must
        /// handle null.
        /// </summary>
        internal static BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                BitmapFrame bm = BitmapFrame.Create(st);
                return bm;
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
