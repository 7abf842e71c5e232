/*
 * A WPF window that lets the user pick a Revit element type from two lists, a "best" list and a
 * full list, narrowed by a filter box, and then hands the choice on. The constructor sorts both
 * type lists by name, and each load or filter change rebuilds the list boxes through ListAllItems.
 * ListAllItems keeps parallel lists whose indexes match the list box rows. OK and double-clicks go
 * to SetTypeAndSystem, which reads the selection through SetType and writes it into the static
 * state in LINKo7CurrentGlobalVars and LINKo7GV. With _iSender at zero it raises an external event
 * request and leaves the window open; otherwise it sets OK and closes. When a PipeType appears
 * among the best types, the full list switches to piping system types or to nominal pipe sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Events;
using System.Windows;
using Visibility = System.Windows.Visibility;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Autodesk.Revit.DB.Plumbing;
namespace FenveLor.Views
{
    public partial class ElementSelectView 
    {
        /// <summary>
        /// Set to true only on the nonzero-_iSender path after a type is stored, and to false by
        /// Cancel, so the caller can read it once the window has closed.
        /// </summary>
        public bool OK;
        /// <summary>
        /// Sorted copies of the constructor arguments; ToList makes new lists, so clearing
        /// _allElements in pipe mode leaves the caller's list untouched.
        /// </summary>
        IList<ElementType> _allBestElements;
        IList<ElementType> _allElements;
        /// <summary>
        /// Parallel to ElementListBox rows outside pipe mode: row i shows _currentSymbols[i]. It is
        /// rebuilt on every ListAllItems call.
        /// </summary>
        private List<Element> _currentSymbols = new List<Element>();
        /// <summary>
        /// Parallel to BestElementListBox rows, so SetType can map a selected row index straight to
        /// its type.
        /// </summary>
        private List<Element> _currentSymbolsBest = new List<Element>();
        /// <summary>
        /// Nominal diameters in pipe-size mode, in the same order as the ElementListBox rows, so a
        /// row index picks its size directly.
        /// </summary>
        private List<double> _allElementsSeg = new List<double>();
        private int _imode;
        private readonly ExternalEvent m_ExEvent;
        private readonly RequestHandler m_Handler;
        /// <summary>
        /// Zero selects the path that changes the model through external event requests; any other
        /// value stores the choice and closes the window.
        /// </summary>
        int _iSender;
        bool _bSetSingleType;
        /// <summary>
        /// Becomes true once ListAllItems meets a PipeType among the best types, and no shown code
        /// sets it back to false.
        /// </summary>
        bool bisPipe=false;
        /// <summary>
        /// Filled only when _iSender is nonzero; rows in ElementListBox are added unfiltered in
        /// this same order, so index1 indexes this list directly.
        /// </summary>
        List<PipingSystemType> mepSystemTypes;
        public bool bApplyToAll=false;
        /// <summary>
        /// Row indexes that SetType records so SetTypeAndSystem can reuse them after the selection
        /// step.
        /// </summary>
        int index1;
        int indexBest;

        /// <summary>
        /// The caller passes imode as the integer value of a BuiltInCategory. The ApplyToAll box is
        /// shown only for floors, walls or stairs with a nonzero iSender, and it is hidden whenever
        /// bSetSingleType is set.
        /// </summary>
        public ElementSelectView(IList<ElementType> allBestElements, IList<ElementType> allElements, ExternalEvent exEvent, RequestHandler handler,
            int imode, int iSender, bool bSetSingleType  )
        {
            InitializeComponent();
            this.Icon = HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");

            Title = "[Planto3 " + HelperClasses.LINKo7GV.AppType + "] Element Selector";
            _bSetSingleType = bSetSingleType;
            if( _bSetSingleType )
            {
                ApplyToAll.Visibility = Visibility.Hidden;
            }
            m_ExEvent = exEvent;
            m_Handler = handler;
            Width = 400;
            _imode = imode;
            
            // Sorting by Name here fixes the row order that the parallel symbol lists follow
            // later.
            var orderedQuery3 = allBestElements.OrderBy(name => name.Name).ToList();
            SpecButton1.Visibility = Visibility.Hidden;
            _allBestElements = orderedQuery3;

            var orderedQuery2 = allElements.OrderBy(name => name.Name).ToList();
            _allElements = orderedQuery2;

            _iSender = iSender;
            // Interprets imode as a category code, which only selects whether ApplyToAll may
            // appear.
            var id = (BuiltInCategory) imode;
            if (id == BuiltInCategory.OST_Floors || id == BuiltInCategory.OST_Walls || id == BuiltInCategory.OST_Stairs)
            {
                if ( iSender != 0 )
                {
                    ApplyToAll.Content = "Apply to All";
                    ApplyToAll.VerticalAlignment = VerticalAlignment.Top; 
                    ApplyToAll.Visibility = Visibility.Visible;
                }
                else
                {
                    ApplyToAll.Visibility = Visibility.Hidden;
                }
            }
            // Repeats the single-type check because the category block above can make the box
            // visible again.
            if(_bSetSingleType)
            {
                ApplyToAll.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Filter just show the elements with some string on label
        /// </summary>
        private void ListAllItems(string s)
        {
            BestElementListBox.Items.Clear();
            ElementListBox.Items.Clear();
            _currentSymbols.Clear();
            _currentSymbolsBest.Clear();

           
                foreach (Element pair in _allBestElements)
                {
                    try
                    {
                        // The header text depends on whether pipe sizes or system types will fill
                        // the full list.
                        if( pair is PipeType )
                        {
                            if (_iSender == 0)
                            {
                                typeheader.Header = "Pipe Sizes";
                            }
                            else
                            {
                                typeheader.Header = "Pipe System Type"; 
                            }
                            bisPipe = true;
                        }
                        // An empty filter adds every best type.
                        if (s.Length == 0)
                        {
                            if (pair is FamilySymbol)
                            {
                                FamilySymbol pairs = pair as FamilySymbol;
                                BestElementListBox.Items.Add(pairs.FamilyName + "[ " + pairs.Name + " ]");
                            }
                            else
                            {
                                BestElementListBox.Items.Add(pair.Name);
                            }

                            _currentSymbolsBest.Add(pair);

                        }
                        else
                        {
                            if (pair is FamilySymbol)
                            {
                                FamilySymbol pairs = pair as FamilySymbol;
                                string pstr = pair.Name + " [" + pairs.FamilyName     + "]";
                                if (pstr.ToUpper().Contains(s.ToUpper()))
                                {
                                    _currentSymbolsBest.Add(pair);
                                    BestElementListBox.Items.Add(pstr);
                                }
                            }
                            else
                            {
                                if (pair.Name.ToUpper().Contains(s.ToUpper()))
                                {
                                    _currentSymbolsBest.Add(pair);
                                    BestElementListBox.Items.Add(pair.Name);
                                }
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }

           

            // In pipe mode the full list is replaced, not filtered: with a nonzero _iSender it
            // holds every PipingSystemType in LINKo7GV.Doc, and with zero it holds nominal sizes.
            if( bisPipe )
                {
                    try
                    {
                        if ( _iSender != 0 )
                        {
                            _allElements.Clear(); 
                            mepSystemTypes = new FilteredElementCollector(LINKo7GV.Doc)
                                .OfClass(typeof(PipingSystemType))
                                .OfType<PipingSystemType>()
                                .ToList();
                            foreach (PipingSystemType p in mepSystemTypes)
                            {
                                _allElements.Add(p as ElementType);
                            }
                        }
                        else
                        {
                            //PipeSeg
                            _allElementsSeg.Clear();
                            // In size mode the best list is disabled, so the pipe type chosen
                            // earlier stays fixed and only a size row is picked.
                            BestElementListBox.IsEnabled = false; 
                            // The shared PipeSizes collection is cleared and refilled from every
                            // Segment in the document, so other code reading it sees the current
                            // document's sizes.
                            LINKo7GV.PipeSizes.Clear();
                            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);

                            collector.OfClass(typeof(Segment));
                            HashSet<string> uniqueSizes = new HashSet<string>();

                            foreach (Element elem in collector)
                            {
                                Segment segment = (Segment)elem;

                                // A segment whose GetSizes call throws is skipped, and collecting
                                // continues with the next segment.
                                try
                                {
                                    foreach (MEPSize size in segment.GetSizes())
                                    {
                                        LINKo7GV.PipeSizes.Add(size.NominalDiameter); //nominalDiameter
                                    }
                                }
                                catch
                                {
                                }
                            }
                            foreach(double d in LINKo7GV.PipeSizes)
                            {
                                _allElementsSeg.Add(d);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                }

            // A non-empty _allElements means type rows; otherwise the branch below lists pipe
            // sizes from _allElementsSeg.
            if (_allElements is not null && _allElements.Count > 0)
            {
                try
                {
                    foreach (Element pair in _allElements)
                    {
                        try
                        {

                            // Pipe-system rows skip the filter and are not added to
                            // _currentSymbols, so their row indexes line up with mepSystemTypes.
                            if (bisPipe)
                            {
                              
                                ElementListBox.Items.Add(pair.Name);
                              
                            }
                            else
                            {
                                if (s.Length == 0)
                                {
                                    if (pair is FamilySymbol)
                                    {
                                        ElementListBox.Items.Add((pair as FamilySymbol).FamilyName);
                                    }
                                    else
                                    {
                                        ElementListBox.Items.Add(pair.Name);
                                    }

                                    _currentSymbols.Add(pair);
                                }
                                else
                                {
                                    if (pair is FamilySymbol)
                                    {
                                        string famName = (pair as FamilySymbol).FamilyName;
                                        if (famName.ToUpper().Contains(s.ToUpper()))
                                        {
                                            _currentSymbols.Add(pair);
                                            ElementListBox.Items.Add(famName);
                                        }
                                    }
                                    else
                                    {
                                        if (pair.Name.ToUpper().Contains(s.ToUpper()))
                                        {
                                            _currentSymbols.Add(pair);
                                            ElementListBox.Items.Add(pair.Name);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        
                    }

                    // Preselecting the first best row lets OK work without a click, and outside
                    // pipe mode it also clears the full-list selection through the selection
                    // handler.
                    if (BestElementListBox.Items.Count > 0)
                    {
                        BestElementListBox.SelectedIndex = 0 ;
                    }

                }
                catch (Exception ex)
                {
                }
                
            }
            else
            {
               
                try
                {
                                      
                    foreach (double d in _allElementsSeg)
                    {
                        try
                        {
                            if (bisPipe)
                            {
                                // NominalDiameter is in Revit's internal feet, so multiplying by
                                // 12 shows inches; for example 0.0833333 ft becomes 0.999999,
                                // which rounds to "1 [in]".
                                ElementListBox.Items.Add(Math.Round(d * 12.00, 4).ToString()+ " [in]"); 
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    if (ElementListBox.Items.Count > 0)
                    {
                        ElementListBox.SelectedIndex = 0;
                    }

                }
                catch (Exception ex)
                {
                }


            }
        }

        /// <summary>
        /// Make an external event request
        /// </summary>
        /// <param name="request">Request to set up</param>
        private void MakeRequest(RequestId request)
        {
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
        }

        /// <summary>
        /// Clears the saved type slots so that only the type chosen next is left set.
        /// </summary>
        private void resetVars()
        {
            HelperClasses.LINKo7CurrentGlobalVars._savedState.familyType = null;
            HelperClasses.LINKo7CurrentGlobalVars._savedState.wallType = null;
            HelperClasses.LINKo7CurrentGlobalVars._savedState.floorType = null;
            HelperClasses.LINKo7CurrentGlobalVars._savedState.stairsType = null;
            HelperClasses.LINKo7CurrentGlobalVars._savedState.connectionType = null;
            HelperClasses.LINKo7CurrentGlobalVars._savedState.rebarBarType = null;
            HelperClasses.LINKo7CurrentGlobalVars._savedState.rebarShape = null;
            HelperClasses.LINKo7CurrentGlobalVars._savedState.rebarHookType = null;
        }

        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {
            SetTypeAndSystem();
        }


        /// <summary>
        /// Called from SetTypeAndSystem
        /// </summary>
        /// <param name="ft">The family type</param>
        /// <returns>False if no type is selected</returns>
        private bool SetType(ref ElementType ft)
        {
            bApplyToAll = false;
            if (ApplyToAll.IsChecked == true)
            {
                bApplyToAll = true;
            }

            // Stored in fields because the pipe branches of SetTypeAndSystem read them again.
            index1 = ElementListBox.SelectedIndex;
            indexBest = BestElementListBox.SelectedIndex; 

            if( indexBest >= 0 )
            {
                ft = (ElementType)_currentSymbolsBest[indexBest];
            }
            else if (index1 >= 0 && _currentSymbols.Count > index1 )
            {
                ft = (ElementType)_currentSymbols[index1];
            }
            else
            {
                GeneralUtils.DisplayMessage("No type has been selected");
                return false;
            }

            return ft is not null;
        }

       

        /// <summary>
        /// Leaves the shared saved state as it was.
        /// </summary>
        private void CancelButton1_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void FilterBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }

        /// <summary>
        /// ListAllItems upper-cases again, so the case of the text here has no effect on matching.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            string txt = FilterBox.Text.ToUpper();
            ListAllItems(txt);
        }

        /// <summary>
        /// The lists stay empty until the window has loaded, because only this handler fills them
        /// the first time.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ListAllItems("");
        }

        /// <summary>
        /// Outside pipe mode the two lists clear each other's selection, so only one row is chosen.
        /// In pipe mode both stay selected, one for the pipe type and one for the system type or
        /// size.
        /// </summary>
        private void ElementListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ElementListBox.SelectedIndex < 0)
            {
                return;
            }

            if(!bisPipe)
            {
                BestElementListBox.SelectedIndex = -1; 
            }
        }

        private void BestElementListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (BestElementListBox.SelectedIndex < 0)
            {
                return;
            }
            if (!bisPipe)
            {
                ElementListBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Lets the user load a family file instead of picking an existing type. The folder last
        /// used comes from the registry and is saved back, the path goes into LINKo7GV._SymbolPath,
        /// and a LoadFamilySysmbols request is raised. Any exception, such as a missing
        /// _Selecteditm, ends the method silently.
        /// </summary>
        private void SpecButton1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cleared first, so a cancelled dialog leaves no stale path behind.
                LINKo7GV._SymbolPath = "";
                LINKo7GV._bStructuralType = LINKo7GV._Selecteditm.ExportEnt.IsStructural;
                LINKo7CurrentGlobalVars._savedState.familyType = null;
                string revitFileName = "";
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                string val = "";
                dialog.Filter = "Revit Family Type (*.rfa)|*.rfa";

                if (GeneralUtils.ReadFromRegistry("LibraryFamilyFilePath", "Path", ref val))
                {
                    String dir = System.IO.Path.GetDirectoryName(val);
                    dialog.InitialDirectory = dir;
                }

                if (dialog.ShowDialog() == true)
                {
                    revitFileName = dialog.FileName;

                    // For structural beams and columns, a file path without the matching category
                    // text triggers a yes/no warning, and answering no stops before anything is
                    // saved or requested.
                    if (LINKo7GV._Selecteditm.ExportEnt.IsStructural )
                    {
                        if (LINKo7GV._Selecteditm.ElementType.Equals("Beam")
                            && !revitFileName.ToUpper().Contains("STRUCTURAL FRAMING"))
                        {
                            if (!GeneralUtils.MessageAsk("Warning: The selected member is a beam and you selected a different type.\nAre you sure you want to continue?"))
                            {
                                return;
                            }
                        }
                        if (LINKo7GV._Selecteditm.ElementType.Equals("Column")
                            && !revitFileName.ToUpper().Contains("STRUCTURAL COLUMNS"))
                        {
                            if (!GeneralUtils.MessageAsk("Warning: The selected member is a column and you selected a different type.\nAre you sure you want to continue?"))
                            {
                                return;
                            }
                        }
                    }

                    string str = System.IO.Path.GetDirectoryName(revitFileName);
                    GeneralUtils.WriteToRegistry("LibraryFamilyFilePath", "Path", str);
                    LINKo7GV._SymbolPath = revitFileName;
                    MakeRequest(RequestId.LoadFamilySysmbols);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// A double-click in either list confirms the same way the OK button does.
        /// </summary>
        private void BestElementListBox_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTypeAndSystem(); 
        }

        private void ElementListBox_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetTypeAndSystem();
        }

        /// <summary>
        /// Takes one of three paths. Pipe-size mode sends a ReplacePipeSize request. With _iSender
        /// at zero it stores the type and sends ReplaceSelectedElements. Otherwise it stores the
        /// type and closes with OK set.
        /// </summary>
        void SetTypeAndSystem()
        {

            if( _iSender == 0 && bisPipe )
            {
                int _index = ElementListBox.SelectedIndex;
                // The bounds check keeps the row index inside _allElementsSeg. The window stays
                // open after the request so further sizes can be applied.
                if (_index >= 0 && _allElementsSeg.Count > _index )
                {
                    // The size is stored in feet, as read from the segment, not as the inch value
                    // shown in the row.
                    LINKo7GV.dNewPipeSize =  _allElementsSeg[_index];
                    MakeRequest(RequestId.ReplacePipeSize);
                }

                return;
            }

            ElementType ft = null;
            if (!SetType(ref ft) )
            {
                return;
            }

            // Runs only after a valid type is chosen, so a failed selection keeps the previous
            // saved state.
            resetVars();

            if (_iSender == 0 && bisPipe == false)
            {
                if (ft is FamilySymbol)
                {
                    HelperClasses.LINKo7CurrentGlobalVars._savedState.familyType = (FamilySymbol)ft;
                }
                else if (ft is WallType)
                {
                    HelperClasses.LINKo7CurrentGlobalVars._savedState.wallType = (WallType)ft;
                }
                else if (ft is FloorType)
                {
                    HelperClasses.LINKo7CurrentGlobalVars._savedState.floorType = (FloorType)ft;
                }
                else if (ft is Autodesk.Revit.DB.Architecture.StairsType)
                {
                    HelperClasses.LINKo7CurrentGlobalVars._savedState.stairsType = (Autodesk.Revit.DB.Architecture.StairsType)ft;
                }
                else if (ft is PipeType)
                {
                    // Takes the PipeSizes entry at the position of the best-list row; for example
                    // indexBest 1 gives the second size. An index of -1 matches nothing and leaves
                    // currrentPipeSize unchanged.
                    int jdx = 0;
                    foreach (double s in HelperClasses.LINKo7GV.PipeSizes)
                    {
                        if (jdx == indexBest)
                        {
                            HelperClasses.LINKo7GV.currrentPipeSize = s; 
                            break;
                        }
                        jdx ++;
                    }
                    HelperClasses.LINKo7CurrentGlobalVars._savedState._PipeType = (PipeType)ft;
                }
                else if (ft is Autodesk.Revit.DB.Structure.StructuralConnectionHandlerType)
                {
                    HelperClasses.LINKo7CurrentGlobalVars._savedState.connectionType = (Autodesk.Revit.DB.Structure.StructuralConnectionHandlerType)ft;
                }
                else if (ft is Autodesk.Revit.DB.Structure.RebarBarType)
                {
                    HelperClasses.LINKo7CurrentGlobalVars._savedState.rebarBarType = (Autodesk.Revit.DB.Structure.RebarBarType)ft;
                }
                else if (ft is Autodesk.Revit.DB.Structure.RebarShape)
                {
                    HelperClasses.LINKo7CurrentGlobalVars._savedState.rebarShape = (Autodesk.Revit.DB.Structure.RebarShape)ft;
                }
                else
                {
                    // Unsupported kinds stop here, so no request is raised for them.
                    GeneralUtils.DisplayMessage("Selected type is not supported");
                    return;
                }

                MakeRequest(RequestId.ReplaceSelectedElements);
            }
            else
            {
                // Here the choice is only stored and the window closes with OK true; types other
                // than FamilySymbol and PipeType close without storing anything.
                if (_iSender != 0)
                {
                    if (ft is FamilySymbol)
                    {
                        HelperClasses.LINKo7CurrentGlobalVars._savedState.familyType = (FamilySymbol)ft;
                    }
                    if (ft is PipeType)
                    {
                        int jdx = 0;
                        foreach (double s in HelperClasses.LINKo7GV.PipeSizes)
                        {
                            if (jdx == indexBest)
                            {
                                HelperClasses.LINKo7GV.currrentPipeSize = s;
                                break;
                            }
                            jdx++;
                        }

                        HelperClasses.LINKo7CurrentGlobalVars._savedState._PipeType = (PipeType)ft;
                        if( bisPipe )
                        {
                            if (index1 < 0 )
                            {
                                // A pipe type without a system type is refused, and the window
                                // stays open.
                                GeneralUtils.DisplayMessage("Please select Pipe System Type");
                                return;
                            }
                            // index1 matches the ElementListBox row, which follows mepSystemTypes
                            // order because those rows are added unfiltered.
                            HelperClasses.LINKo7CurrentGlobalVars._savedState._pipingSystemType = mepSystemTypes[index1];
                        }
                    }

                    OK = true;
                    Close();
                }
 
            }
        }
    }
}
