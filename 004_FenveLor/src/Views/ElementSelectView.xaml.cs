/*
 * A WPF window lets the user pick a Revit element type from two lists: a preferred list and a full
 * list, both narrowed by a filter box. ListAllItems rebuilds both list boxes together with the
 * parallel lists _currentSymbolsBest and _currentSymbols, so a selected row index maps straight
 * back to its element. A pipe type among the preferred elements switches the lower list to pipe
 * sizes when _iSender is 0, and to piping system types otherwise. OK or a double click runs
 * SetTypeAndSystem, which writes the choice into the shared saved state. Then it either posts a
 * request through the external event so Revit applies the change, or closes with OK set for the
 * caller to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FenveLor.HelperClasses;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
using System.Windows.Input;
using Autodesk.Revit.DB.Plumbing;
using FenveLor.Events;
using Microsoft.Win32;
using System.IO;


namespace FenveLor.Views
{
	public partial class ElementSelectView : Window
	{
		/// <summary>
		/// Set to true only on the nonzero _iSender path after a choice is stored; Cancel sets it
		/// to false.
		/// </summary>
		public bool OK;
		IList<ElementType> _allBestElements;
		IList<ElementType> _allElements;
		/// <summary>
		/// A BuiltInCategory value held as an int; it only decides whether the Apply to All box can
		/// show.
		/// </summary>
		private int _imode;
		/// <summary>
		/// 0 means the choice is applied to the current selection through the external event and
		/// the window stays open; any other value means the window closes and the caller reads the
		/// stored choice.
		/// </summary>
		private int _iSender;
		private bool _bSetSingleType;
		/// <summary>
		/// Row-for-row with ElementListBox, so SetType can turn a selected index into an element.
		/// </summary>
		readonly List<Element> _currentSymbols = new List<Element>();
		readonly List<Element> _currentSymbolsBest = new List<Element>();
		/// <summary>
		/// Model changes are posted as a request on the handler and run when the event is raised,
		/// not inside these UI handlers.
		/// </summary>
		private readonly ExternalEvent m_ExEvent;
		private readonly RequestHandler m_Handler;
		/// <summary>
		/// Set by ListAllItems once any preferred element is a PipeType, and never set back to
		/// false.
		/// </summary>
		bool bisPipe = false;
		/// <summary>
		/// Same order as the lower list rows in pipe system mode, so index1 selects the matching
		/// system type.
		/// </summary>
		List<PipingSystemType> mepSystemTypes;
		/// <summary>
		/// Nominal diameters in Revit internal units (feet), row-for-row with the lower list in
		/// pipe size mode.
		/// </summary>
		readonly List<double> _allElementsSeg = new List<double>();
		public bool bApplyToAll;
		int index1;
		int indexBest;
		public ElementSelectView(IList<ElementType> allBestElements, IList<ElementType> allElements, ExternalEvent exEvent, RequestHandler handler, int imode, int iSender, bool bSetSingleType)
		{
			InitializeComponent();
			Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
			Title = "[Planto3 " + LINKo7GV.AppType + "] Element Selector";
			_bSetSingleType = bSetSingleType;
			if (_bSetSingleType)
			{
				ApplyToAll.Visibility = Visibility.Hidden; 
			}
			m_ExEvent = exEvent;
			m_Handler = handler;
			Width = 400;
			_imode = imode;

			// ToList makes new lists, so the Clear call in ListAllItems never touches the caller's
			// collections.
			List<ElementType> allBestTypesSorted = allBestElements.OrderBy(name => name.Name).ToList();
			SpecButton1.Visibility = Visibility.Hidden;
			_allBestElements = allBestTypesSorted;

			List<ElementType> allTypesSorted = allElements.OrderBy(name => name.Name).ToList();
			_allElements = allTypesSorted;
			_iSender = iSender;
			// Apply to All is offered only for rebar, generic model and structural connection
			// categories, and only when _iSender is nonzero.
			if ((BuiltInCategory)imode == BuiltInCategory.OST_Rebar || (BuiltInCategory)imode == BuiltInCategory.OST_GenericModel || (BuiltInCategory)imode == BuiltInCategory.OST_StructConnections)
			{
				if (iSender != 0)
				{
					ApplyToAll.Content = "Apply to All";
					ApplyToAll.VerticalAlignment = VerticalAlignment.Center;
					ApplyToAll.Visibility = Visibility.Visible;
				}
				else
				{
					ApplyToAll.Visibility = Visibility.Hidden;
				}
			}
			// Runs after the category check, so a single-type window hides the box even if that
			// check showed it.
			if(_bSetSingleType)
			{
				ApplyToAll.Visibility = Visibility.Hidden;
			}
		}
		/// <summary>
		/// An empty filter lists everything. Otherwise matching is a case-insensitive substring
		/// test: preferred family symbols are tested as "Name [FamilyName]", full-list symbols on
		/// the family name only.
		/// </summary>
		private void ListAllItems(string s)
		{
			BestElementListBox.Items.Clear();
			ElementListBox.Items.Clear();
			_currentSymbols.Clear();
			_currentSymbolsBest.Clear();
			// Each element has its own try, so an element that throws is skipped and the rest are
			// still listed.
			foreach (ElementType elementType in _allBestElements)
			{
				try
				{
					if (elementType is PipeType)
					{
						if (_iSender == 0)
							typeheader.Header = "Pipe Sizes";
						else
							typeheader.Header = "Pipe System Type";
						bisPipe = true;
					}
					if (s.Length == 0)
					{
						if (elementType is FamilySymbol)
						{
							FamilySymbol ft = elementType as FamilySymbol;
							BestElementListBox.Items.Add(ft.FamilyName + "[ " + ft.Name + " ]");
						}
						else
							BestElementListBox.Items.Add(elementType.Name);
						_currentSymbolsBest.Add(elementType);
					}
					else
					{
						if (elementType is FamilySymbol)
						{
							FamilySymbol ft = elementType as FamilySymbol;
							string name = elementType.Name + " [" + ft.FamilyName + "]";
							// Example: filter "w10" against symbol W10x12 of family Beam tests
							// "W10X12 [BEAM]" and matches.
							if (name.ToUpper().Contains(s.ToUpper()))
							{
								_currentSymbolsBest.Add(elementType);
								BestElementListBox.Items.Add(name);
							}
						}
						else
						if (elementType.Name.ToUpper().Contains(s.ToUpper()))
						{
							_currentSymbolsBest.Add(elementType);
							BestElementListBox.Items.Add(elementType.Name);
						}
					}
				}
				catch (Exception)
				{

				}
			}
			if (bisPipe)
			{
				try
				{
					if (_iSender != 0)
					{
						// Replaces the lower list's source with every piping system type in the
						// document on each call.
						_allElements.Clear();
						mepSystemTypes = new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(PipingSystemType)).OfType<PipingSystemType>().ToList();
						foreach (PipingSystemType pe in mepSystemTypes)
							_allElements.Add(pe);
					}
					else
					{
						_allElementsSeg.Clear();
						// In size mode only the lower list can be picked from. PipeSizes is shared
						// and gathers the sizes of every segment, so sizes that appear in several
						// segments are repeated.
						BestElementListBox.IsEnabled = false;
						LINKo7GV.PipeSizes.Clear();
						FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
						collector.OfClass(typeof(Segment));
						foreach (Element fi in collector)
						{
							Segment pipe = (Segment)fi;
							try
							{
								foreach (MEPSize sz in pipe.GetSizes())
								{
									LINKo7GV.PipeSizes.Add(sz.NominalDiameter);
								}
							}
							catch
							{

							}
						}
						foreach (double s55 in LINKo7GV.PipeSizes)
							_allElementsSeg.Add(s55);
					}

				}
				catch (Exception)
				{

				}
			}
			// The size rows in the else branch are listed only when _allElements is null or empty.
			if (_allElements != null && _allElements.Count > 0)
			{
				try
				{

					foreach (Element elementType in _allElements)
					{
						try
						{
							// Pipe rows are not filtered and _currentSymbols is not filled;
							// selection goes through mepSystemTypes instead.
							if (bisPipe == true)
							{
								ElementListBox.Items.Add(elementType.Name);
							}
							else
							{
								if (s.Length == 0)
								{
									if (elementType is FamilySymbol)
									{
										FamilySymbol ft = elementType as FamilySymbol;
										ElementListBox.Items.Add(ft.FamilyName);
									}
									else
										ElementListBox.Items.Add(elementType.Name);
									_currentSymbols.Add(elementType);
								}
								else
								{
									if (elementType is FamilySymbol)
									{
										FamilySymbol ft = elementType as FamilySymbol;
										string name = ft.FamilyName;
										if (name.ToUpper().Contains(s.ToUpper()))
										{
											_currentSymbols.Add(elementType);
											ElementListBox.Items.Add(name);
										}
									}
									else
									if (elementType.Name.ToUpper().Contains(s.ToUpper()))
									{
										_currentSymbols.Add(elementType);
										ElementListBox.Items.Add(elementType.Name);
									}
								}
							}
						}
						catch (Exception)
						{

						}
					}
					// Selecting the first preferred row also clears the lower selection through
					// its SelectionChanged handler, unless in pipe mode.
					if (BestElementListBox.Items.Count > 0)
						BestElementListBox.SelectedIndex = 0;
				}
				catch (Exception)
				{

				}
			}
			else
			{
				try
				{
					foreach (double s1 in _allElementsSeg)
					{
						try
						{
							if (bisPipe == true)
							{
								// Feet to inches, rounded to 4 places: 0.5 becomes "6 [in]", and
								// 0.0833333 becomes 0.9999996, which shows as "1 [in]".
								ElementListBox.Items.Add(Math.Round(s1 * 12, 4).ToString() + " [in]");
							}
						}
						catch (Exception)
						{

						}
					}
					if (ElementListBox.Items.Count > 0)
						ElementListBox.SelectedIndex = 0;
				}
				catch (Exception)
				{

				}
			}

		}

		/// <summary>
		/// Raise only queues the event, so the handler runs after this method returns.
		/// </summary>
		private void MakeRequest(RequestId request)
		{
			m_Handler.Request.Make(request);
			m_ExEvent.Raise();
		}

		/// <summary>
		/// Clears every type slot so that only the slot set afterwards is active; _PipeType and
		/// _pipingSystemType are not cleared here.
		/// </summary>
		private void resetVars()
		{
			LINKo7CurrentGlobalVars._savedState.familyType = null;
			LINKo7CurrentGlobalVars._savedState.wallType = null;
			LINKo7CurrentGlobalVars._savedState.floorType = null;
			LINKo7CurrentGlobalVars._savedState.stairsType = null;
			LINKo7CurrentGlobalVars._savedState.connectionType = null;
			LINKo7CurrentGlobalVars._savedState.rebarBarType = null;
			LINKo7CurrentGlobalVars._savedState.rebarShape = null;
			LINKo7CurrentGlobalVars._savedState.rebarHookType = null;
		}

		private void OKButton1_Click(object sender, RoutedEventArgs e)
		{
			SetTypeAndSystem();

		}

		/// <summary>
		/// The preferred list wins when both have a selection. With no selection it shows a message
		/// and returns false, so the caller stops.
		/// </summary>
		private bool SetType(ref ElementType ft)
		{
			bApplyToAll = false;
			if (this.ApplyToAll.IsChecked == true) bApplyToAll = true;
			index1 = ElementListBox.SelectedIndex;
			indexBest = BestElementListBox.SelectedIndex;
			if (indexBest >= 0)
				ft = (ElementType)_currentSymbolsBest[indexBest];
			else
				if (index1 >= 0 && _currentSymbols.Count > index1)
				ft = (ElementType)_currentSymbols[index1];
			else
			{
				GeneralUtils.DisplayMessage("No type has been selected");
				return false;
			}
			return (ft != null);
		}

		private void CancelButton1_Click(object sender, RoutedEventArgs e)
		{
			OK = false;
			Close();
		}

		private void FilterBox_KeyDown(object sender, KeyEventArgs e)
		{
		}

		private void FilterBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			string s = FilterBox.Text.ToUpper();
			ListAllItems(s);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			ListAllItems("");
		}

		private void ElementListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (ElementListBox.SelectedIndex < 0) return;
			// Keeps just one list selected, except in pipe mode, where a pipe type and a system or
			// size are chosen together.
			if (!bisPipe)
				BestElementListBox.SelectedIndex = -1;
		}

		private void BestElementListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (BestElementListBox.SelectedIndex < 0) return;
			if (!bisPipe)
				ElementListBox.SelectedIndex = -1;
		}

		/// <summary>
		/// Lets the user browse for a family file and posts LoadFamilySysmbols with its path. The
		/// last folder used is kept in the registry and offered next time.
		/// </summary>
		private void SpecButton1_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				LINKo7GV._SymbolPath = "";
				LINKo7GV._bStructuralType = LINKo7GV._Selecteditm.ExportEnt.IsStructural;
				LINKo7CurrentGlobalVars._savedState.familyType = null;
				string path = "";
				OpenFileDialog filedlg = new OpenFileDialog();
				string p1 = "";
				filedlg.Filter = "Revit Family Type (*.rfa)|*.rfa";
				if (GeneralUtils.ReadFromRegistry("LibraryFamilyFilePath", "Path", ref p1))
				{
					string directory = System.IO.Path.GetDirectoryName(p1);
					filedlg.InitialDirectory = directory;
				}
				if (filedlg.ShowDialog() == true)
				{
					path = filedlg.FileName;
					if (LINKo7GV._Selecteditm.ExportEnt.IsStructural)
					{
						// The file path text serves as a category hint: a beam with a file outside
						// a "STRUCTURAL FRAMING" path asks for confirmation first.
						if (LINKo7GV._Selecteditm.ElementType.Equals("Beam") && !path.ToUpper().Contains("STRUCTURAL FRAMING"))
						{
							if (!GeneralUtils.MessageAsk("Warning: The selected member is a beam and you selected a different type.\nAre you sure you want to continue?"))
							{
								return;
							}
						}

						if (LINKo7GV._Selecteditm.ElementType.Equals("Column") && !path.ToUpper().Contains("STRUCTURAL COLUMNS"))
						{
							if (!GeneralUtils.MessageAsk("Warning: The selected member is a column and you selected a different type.\nAre you sure you want to continue?"))
							{
								return;
							}
						}
					}
					string directory1 = System.IO.Path.GetDirectoryName(path);
					GeneralUtils.WriteToRegistry("LibraryFamilyFilePath", "Path", directory1);
					LINKo7GV._SymbolPath = path;
					MakeRequest(RequestId.LoadFamilySysmbols);
				}
			}
			catch
			{
			}
		}
		private void BestElementListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			SetTypeAndSystem();
		}
		private void ElementListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			SetTypeAndSystem();
		}
		private void SetTypeAndSystem()
		{
			ElementType ft;
			// Size mode reads the lower list index into _allElementsSeg, stores that size and
			// posts ReplacePipeSize. It returns without closing the window.
			if (_iSender == 0 && bisPipe == true)
			{
				int j = ElementListBox.SelectedIndex;
				if (j >= 0 && _allElementsSeg.Count > j)
				{
					LINKo7GV.dNewPipeSize = _allElementsSeg[j];
					MakeRequest(RequestId.ReplacePipeSize);
				}

				return;
			}
			else
			{
				ft = null;
				if (!SetType(ref ft))
					return;
			}
			// Runs only once a type is resolved, so a failed selection leaves the earlier saved
			// state untouched.
			resetVars();
			if (_iSender == 0 && !bisPipe)
			{
				if (ft is FamilySymbol)
					LINKo7CurrentGlobalVars._savedState.familyType = (FamilySymbol)ft;
				else
				   if (ft is WallType)
					LINKo7CurrentGlobalVars._savedState.wallType = (WallType)ft;
				else
				   if (ft is FloorType)
					LINKo7CurrentGlobalVars._savedState.floorType = (FloorType)ft;
				else
				 if (ft is Autodesk.Revit.DB.Architecture.StairsType)
					LINKo7CurrentGlobalVars._savedState.stairsType = (Autodesk.Revit.DB.Architecture.StairsType)ft;
				else
				 if (ft is PipeType)
				{
					// Takes the PipeSizes entry at the same position as the selected preferred
					// row, if there is one.
					int i = 0;
					foreach (double s in LINKo7GV.PipeSizes)
					{
						if (i == indexBest)
						{
							LINKo7GV.currrentPipeSize = s;
							break;
						}
						i++;
					}
					LINKo7CurrentGlobalVars._savedState._PipeType = (PipeType)ft;
				}
				else
				   if (ft is StructuralConnectionHandlerType)
					LINKo7CurrentGlobalVars._savedState.connectionType = (StructuralConnectionHandlerType)ft;
				else
				   if (ft is RebarBarType)
					LINKo7CurrentGlobalVars._savedState.rebarBarType = (RebarBarType)ft;
				else
				   if (ft is RebarShape)
					LINKo7CurrentGlobalVars._savedState.rebarShape = (RebarShape)ft;
				else
				{
					GeneralUtils.DisplayMessage("Selected type is not supported");
					return;
				}
				// The window stays open after posting, so further replacements can be made.
				MakeRequest(RequestId.ReplaceSelectedElements);
			}
			else
			{
				// Only family symbols and pipe types are stored on this path; any other type
				// leaves every slot cleared by resetVars, yet OK is still set.
				if (_iSender != 0)
				{
					if (ft is FamilySymbol)
						LINKo7CurrentGlobalVars._savedState.familyType = (FamilySymbol)ft;
					if (ft is PipeType)
					{
						int i = 0;
						foreach (double s in LINKo7GV.PipeSizes)
						{
							if (i == indexBest)
							{
								LINKo7GV.currrentPipeSize = s;
								break;
							}
							i++;
						}
						LINKo7CurrentGlobalVars._savedState._PipeType = (PipeType)ft;
						if (bisPipe)
						{
							if (index1 < 0)
							{
								GeneralUtils.DisplayMessage("Please select Pipe System Type");
								return;
							}
							// Valid because ListAllItems filled the lower list from mepSystemTypes
							// in the same order.
							LINKo7CurrentGlobalVars._savedState._pipingSystemType = mepSystemTypes[index1];
						}
					}
					OK = true;
					Close();
				}
			}
		}
	}
}
