/*
 * Lets the user pick a pipe type and the fitting families that go with it, then hands a family
 * load to an external event. On load the combo box is filled with the names of the pipe types in
 * LINKo7GV.Doc. Each selection change looks up the type by name and stores it in
 * LINKo7CurrentGlobalVars._savedState._PipeType. It also rebuilds ParameterDetails from a fixed
 * set of built-in parameters for the list view. Change opens ElementSelectView over pipe-fitting
 * types and writes the chosen type into a saved-state slot, the list row and the parameter. Change
 * Lib picks an .rfa file and, if PickTypeView confirms, raises the load request and closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using FenveLor.Events;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for AutoPipeRouteView.xaml
    /// </summary>
    public partial class AutoPipeRouteView : Window
    {
        /// <summary>
        /// Pipe types found on load; the combo box holds only their names, so a selection is mapped
        /// back to one of these objects by matching names.
        /// </summary>
        private List<PipeType> PipeTypes = new List<PipeType>();
        /// <summary>
        /// Rows bound to TypesListView, rebuilt on each pipe type selection; both Change buttons
        /// index it with the list view's selected index, so its order must match what the view
        /// shows.
        /// </summary>
        private List<ParamDetails> ParameterDetails = new List<ParamDetails>();

        /// <summary>
        /// Supplied by the caller; MakeRequest stores a request on the handler and raises the
        /// event, so the work runs through the handler rather than inside this window's click code.
        /// </summary>
        private ExternalEvent m_ExEvent;
        private RequestHandler m_Handler;
        /// <summary>
        /// Set to true only by OKButton_Click just before closing, so the caller can tell OK apart
        /// from a plain close.
        /// </summary>
        public bool OK;
        /// <summary>
        /// Row picked by the last Change or Change Lib click, with index holding its position;
        /// ShowSelectElements writes the edited row back to ParameterDetails[index].
        /// </summary>
        private ParamDetails _ParamDetails;
        private int index;

        public AutoPipeRouteView(ExternalEvent exEvent, RequestHandler handler)
        {
            InitializeComponent();
            this.Icon = FenveLor.HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3 ] Auto Pipe Routing";
            m_ExEvent = exEvent;
            m_Handler = handler;
        }

        /// <summary>
        /// Filling the combo box sets SelectedIndex to 0 when types exist, which raises
        /// PipeTypeCmobo_SelectionChanged and so also fills the list view for the first type.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ListPipeTypes();
        }

        private void ListPipeTypes()
        {
            // Gathers element types of the pipe-curve category from LINKo7GV.Doc and casts each to
            // PipeType.
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            collector.OfCategory(BuiltInCategory.OST_PipeCurves);
            collector.OfClass(typeof(ElementType));
            List<PipeType> pipeTypes = new List<PipeType>();
            foreach(Element element in collector)
            {
                pipeTypes.Add(element as PipeType);
            }

            // Distinct removes repeated entries by the default equality of the PipeType objects
            // before their names are listed.
            PipeTypes = pipeTypes.Distinct().ToList();

            foreach(PipeType item in PipeTypes)
            {
                // Only names are stored, so if two types share a name both appear, but either
                // choice resolves to the first of them.
                PipeTypeCmobo.Items.Add(item.Name);
            }

            if (PipeTypeCmobo.Items.Count > 0)
                PipeTypeCmobo.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds ParameterDetails from the type's built-in parameters in a fixed order, skipping
        /// any the type lacks, so row positions move up when one is missing. Each row keeps the
        /// definition name, the display string and the Parameter itself for later writes. Any
        /// exception ends the method quietly with the rows gathered so far; a null type fails on
        /// the first lookup and leaves the list empty.
        /// </summary>
        private void RetrievePipeDetails(PipeType sourceType)
        {
            try
            {
                // Cleared first so rows from two pipe types never mix.
                ParameterDetails.Clear();

                Parameter par = null;

                par = sourceType.get_Parameter((BuiltInParameter)(-1114112));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114112)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114110));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114110)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114133));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114133)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114111));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114111)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114113));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114113)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114131));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114131)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114126));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114126)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114134));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114134)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114145));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114145)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114148));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114148)).AsValueString(), par));
                }

                par = sourceType.get_Parameter((BuiltInParameter)(-1114394));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114394)).AsValueString(), par));
                }
                par = sourceType.get_Parameter((BuiltInParameter)(-1114393));
                if (par != null)
                {
                    ParameterDetails.Add(new ParamDetails(par.Definition.Name, sourceType.get_Parameter((BuiltInParameter)(-1114393)).AsValueString(), par));
                }
            }
            catch { }
        }

        /// <summary>
        /// If no type matches the selected name, pipeType stays null, the saved state receives null
        /// and the list comes back empty.
        /// </summary>
        private void PipeTypeCmobo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PipeType pipeType = null;

            foreach (PipeType pt in PipeTypes)
            {
                if (pt.Name == PipeTypeCmobo.SelectedItem.ToString())
                {
                    pipeType = pt;
                    break;
                }
            }

            RetrievePipeDetails(pipeType);

            LINKo7CurrentGlobalVars._savedState._PipeType = pipeType;

            // Setting ItemsSource to null first makes the view rebind, because the same list
            // instance, refilled in place, is assigned again.
            TypesListView.ItemsSource = null;
            TypesListView.ItemsSource = ParameterDetails;
            // Selecting the first row gives both Change buttons a row to act on by default.
            TypesListView.SelectedIndex = 0;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // With at least two rows, writes the element id held by the second row's parameter
            // onto the saved pipe type; which parameter sits second depends on which ones
            // RetrievePipeDetails found.
            if (ParameterDetails.Count > 1)
                LINKo7CurrentGlobalVars._savedState._PipeType.get_Parameter((BuiltInParameter)(-1114110)).Set(ParameterDetails[1].Par.AsElementId());
            OK = true;
            this.Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ChangeButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns without action when no row is selected (index -1) or the index lies past the
            // end of ParameterDetails.
            index = TypesListView.SelectedIndex;
            if (index == -1)
                return;
            if (ParameterDetails.Count <= index)
                return;
            _ParamDetails = ParameterDetails[index];
            ShowSelectElements();
        }

        /// <summary>
        /// Gathers pipe-fitting family types from LINKo7GV.Doc whose family name, or else whose
        /// family's Part Type value, contains one of the keywords after upper-casing, and shows
        /// them in ElementSelectView.
        /// </summary>
        private void ShowSelectElements()
        {
            BuiltInCategory bic = BuiltInCategory.OST_PipeFitting;

            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            collector.OfCategory(bic);
            collector.WhereElementIsElementType();

            IList<ElementType> Types = new List<ElementType>();

            foreach (ElementType elemType in collector)
            {
                // A family name match adds the type and skips the Part Type check; for example,
                // "Elbow - Generic" upper-cases to "ELBOW - GENERIC" and matches ELBOW.
                if (elemType.FamilyName.ToUpper().Contains("ELBOW") || elemType.FamilyName.ToUpper().Contains("REDUCER") || elemType.FamilyName.ToUpper().Contains("TEE ") || elemType.FamilyName.ToUpper().Contains("CROSS") || elemType.FamilyName.ToUpper().Contains("UNION") || elemType.FamilyName.ToUpper().Contains("CAP") || elemType.FamilyName.ToUpper().Contains("FLANGE"))
                {
                    Types.Add(elemType);
                    continue;
                }

                if (elemType is FamilySymbol)
                {
                    // Part Type is read from the owning Family, so every type of one family gets
                    // the same result.
                    Parameter par = (elemType as FamilySymbol).Family.LookupParameter("Part Type");
                    if (par != null)
                    {
                        string strPartValue = par.AsValueString();
                        if (strPartValue.ToUpper().Contains("ELBOW") || strPartValue.ToUpper().Contains("REDUCER") || strPartValue.ToUpper().Contains("TEE ") || strPartValue.ToUpper().Contains("CROSS") || strPartValue.ToUpper().Contains("UNION") || strPartValue.ToUpper().Contains("CAP") || strPartValue.ToUpper().Contains("FLANGE"))
                        {
                            Types.Add(elemType);
                        }
                    }
                }
            }

            IList<ElementType> selTypes = new List<ElementType>();

            ElementSelectView view = new ElementSelectView(Types, selTypes, m_ExEvent, m_Handler, (int)bic, 1, true);
            view.ShowDialog();

            // The chosen type is read from _savedState.familyType, not from the view, and only
            // after OK.
            if (view.OK)
            {
                if (LINKo7CurrentGlobalVars._savedState.familyType != null)
                {
                    // The row name decides which saved-state slot receives the type. The tests run
                    // in this order and the first hit wins, so a name with both ELBOW and TEE
                    // fills only the elbow slot, and TRANSITION fills the reducer slot. A name
                    // matching none of them still updates the row and the parameter below.
                    if (_ParamDetails.Name.ToUpper().Contains("ELBOW"))
                    {
                        LINKo7CurrentGlobalVars._savedState._ElbowSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if(_ParamDetails.Name.ToUpper().Contains("TRANSITION"))
                    {
                        LINKo7CurrentGlobalVars._savedState._ReducerSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if(_ParamDetails.Name.ToUpper().Contains("TEE"))
                    {
                        LINKo7CurrentGlobalVars._savedState._TeeSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if(_ParamDetails.Name.ToUpper().Contains("CROSS"))
                    {
                        LINKo7CurrentGlobalVars._savedState._CrossSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if(_ParamDetails.Name.ToUpper().Contains("COUPLING"))
                    {
                        LINKo7CurrentGlobalVars._savedState._CouplingSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (_ParamDetails.Name.ToUpper().Contains("CAP"))
                    {
                        LINKo7CurrentGlobalVars._savedState._CapSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (_ParamDetails.Name.ToUpper().Contains("VALVE"))
                    {
                        LINKo7CurrentGlobalVars._savedState._ValveSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (_ParamDetails.Name.ToUpper().Contains("FLANGE"))
                    {
                        LINKo7CurrentGlobalVars._savedState._FlangeSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }

                    // The row then shows the family name rather than the type name.
                    _ParamDetails.Value = LINKo7CurrentGlobalVars._savedState.familyType.FamilyName;
                    ParameterDetails[index] = _ParamDetails;

                    // Rebinds the same list so the edited value appears, and reselects the edited
                    // row.
                    TypesListView.ItemsSource = null;
                    TypesListView.ItemsSource = ParameterDetails;
                    TypesListView.SelectedIndex = index;

                    if (_ParamDetails.Par != null)
                    {
                        // Writes the chosen type's id into the pipe type's own parameter, so the
                        // model changes as well as the saved state.
                        _ParamDetails.Par.Set(LINKo7CurrentGlobalVars._savedState.familyType.Id);
                    }
                }
            }
        }

        private void TypesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Clears LINKo7GV._SymbolPath, LINKo7GV._bStructuralType and the saved familyType so
        /// values from an earlier pick do not reach the request. The file dialog starts from a
        /// directory built from the registry value. After a file is chosen, its folder is written
        /// back and its full path goes into _SymbolPath. The request is raised and the window
        /// closed only when PickTypeView returns OK; any exception is swallowed.
        /// </summary>
        private void MapFromLibrary()
        {
            try
            {
                LINKo7GV._SymbolPath = "";
                LINKo7GV._bStructuralType = false;
                LINKo7CurrentGlobalVars._savedState.familyType = null;

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                string strDefaultDirectory = "";
                dlg.Filter = "Revit Family Type (*.rfa)|*.rfa";
                if (FenveLor.HelperClasses.GeneralUtils.ReadFromRegistry("LibraryFamilyFilePath", "Path", ref strDefaultDirectory))
                {
                    string strRFAFileDir = System.IO.Path.GetDirectoryName(strDefaultDirectory);
                    dlg.InitialDirectory = strRFAFileDir;
                }
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    string strFilename = dlg.FileName;
                    string strRFAFileDir = System.IO.Path.GetDirectoryName(strFilename);
                    FenveLor.HelperClasses.GeneralUtils.WriteToRegistry("LibraryFamilyFilePath", "Path", strRFAFileDir);
                    LINKo7GV._SymbolPath = strFilename;

                    PickTypeView pickTypeView = new PickTypeView();
                    pickTypeView.ShowDialog();

                    if(pickTypeView.OK)
                    {
                        // The window closes right after raising; the family load itself runs later
                        // through the handler.
                        MakeRequest(RequestId.LoadFamilySysmbols_Route);
                        this.Close();
                    }

                }
            }
            catch
            {
            }
        }

        private void MakeRequest(RequestId request)
        {
            // The request id is recorded on the handler before Raise, so the handler finds it when
            // the event fires.
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
        }

        private void ChangeLibButton_Click(object sender, RoutedEventArgs e)
        {
            // Same guards as ChangeButton_Click, but the type comes from a family file instead of
            // the types already in the document.
            index = TypesListView.SelectedIndex;
            if (index == -1)
                return;
            if (ParameterDetails.Count <= index)
                return;
            _ParamDetails = ParameterDetails[index];
            MapFromLibrary();
        }
    }
}
