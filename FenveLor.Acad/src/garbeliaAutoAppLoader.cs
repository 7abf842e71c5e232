/*
 * Serves as the AutoCAD extension entry point. Initialize subscribes to idle, system-variable,
 * ribbon and document-manager events, and these routes end in either LoadRibbon or SetDocandDB.
 * The level, piping, grid and modify palette sets live in static fields. Their Load methods create
 * each set on first use and only toggle its visibility afterwards. SetDocandDB raises shared
 * per-view change flags in LINKo7PLANTGV whenever a document is created or becomes current,
 * refreshes just the visible panes and clears their flags. A hidden pane therefore refreshes when
 * it is next shown. One static wrapper handles document locking and fitting insertion.
 */
using System.Windows.Media;
using System.Threading.Tasks;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using GARBELIA.MixedMode;
using FenveLor.Views;
using MDCXDATAo1.XDATAo1;
using FenveLor.HelperClasses;
using System;
using System.Collections.Generic;
using System.Drawing;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace FenveLor
{
    /// <summary>
    ///  GARBELIA Loader for  AutoCAD Application loading
    /// </summary>
    public class garbeliaAutoAppLoader : IExtensionApplication
    {
        public static PaletteSet _psGrid = null;
        /// <summary>
        /// Palette sets are static and stay null until their Load method first runs, so
        /// HidePalettes and SetDocandDB check each one for null before touching it.
        /// </summary>
        private static PaletteSet _ps = null;
        private static PaletteSet _psModel = null;
        /// <summary>
        /// Created on the first SetDocandDB pass that finds an open current document; later passes
        /// re-collect documents instead, and DocumentTobeDestroyed removes the closing document
        /// from it.
        /// </summary>
        private DocumentEvents _ManageDoc;
        /// <summary>
        /// Follows the same lifecycle as _ManageDoc, but over document databases.
        /// </summary>
        private DatabaseEvents _ManageDB;

        internal static bool m_bAlreadySet = false;
        internal static string m_sDouble = "";

        /// <summary>
        /// Single shared wrapper; LockDocument, UnLockDocument and InsertFitting all go through
        /// this one instance.
        /// </summary>
        public static LRCInterfaceWrapper _garbeliaWrapper = new LRCInterfaceWrapper();

        /// <summary>
        /// Kept so that reopening the level palette refreshes the existing view instead of building
        /// a new one.
        /// </summary>
        private static LevelCreationView_Pro _LevelCreationView = null;

        public garbeliaAutoAppLoader()
        {

        }

        public static void LockDocument()
        {
            _garbeliaWrapper.LockDocument();
        }

        /// <summary>
        /// The wrapper takes its arguments in a different order: partType and longdesc first, then
        /// spec and CurrentSize.
        /// </summary>
        public static void InsertFitting(string spec, string CurrentSize, string partType, string longdesc)
        {
            _garbeliaWrapper.InsertFitting(partType, longdesc, spec, CurrentSize);
        }

        /// <summary>
        /// The result is whatever LINKo7PLANTGV.m_bExactPoint holds once the awaited
        /// ExactPointAsync call has completed.
        /// </summary>
        internal static async Task<bool> IsValidVersionAsync()
        {
            string language = "";
            GeneralUtils.ReadLangRegistry_Language("Language", "Key", ref language);
            await LINKo7PLANTGV.ExactPointAsync();
            return LINKo7PLANTGV.m_bExactPoint;
        }

        /// <summary>
        /// A failure from the wrapper is shown to the user as "Error 20" with the exception text
        /// instead of reaching the caller.
        /// </summary>
        public static void UnLockDocument(bool bExport = true)
        {
            try
            {
                _garbeliaWrapper.UnlockDocument();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 20: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles documents opened after load: the trackers and panes are brought up to date
        /// first, then the document's globals are updated; any exception stays inside the handler.
        /// </summary>
        public void callback_DocumentCreated(Object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                SetDocandDB(e.Document);
                AddEvents(e.Document);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Null documents are ignored; in the shown code the only work is updating the shared
        /// globals for this document.
        /// </summary>
        public void AddEvents(Document doc)
        {
            if (doc == null)
                return;

            LINKo7PLANTCurrentGlobalVars.Update(doc);
        }

        /// <summary>
        /// Palettes are hidden before the closing document is dropped from the document and
        /// database trackers; a tracker that was never created is skipped.
        /// </summary>
        public void callback_DocumentTobeDestroyed(Object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                HidePalettes();

                if (_ManageDoc != null)
                {
                    Document doc = e.Document;
                    // removeDoc takes its argument by ref, and a property such as e.Document
                    // cannot be passed by ref, so it is copied into a local first.
                    _ManageDoc.removeDoc(ref doc);
                }
                if (_ManageDB != null)
                {
                    // Same by-ref requirement as above, here for the database of the closing
                    // document.
                    Database db = e.Document.Database;
                    _ManageDB.removeDb(ref db);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Acts only when exactly one document is open; with none or several, every palette keeps
        /// its current visibility. Each set is null-checked because any of them may never have been
        /// created.
        /// </summary>
        private static void HidePalettes()
        {
            if (Application.DocumentManager.Count == 1)
            {
                if (_ps != null)
                {
                    _ps.Visible = false;
                }
                if (_psModel != null)
                {
                    _psModel.Visible = false;
                }
                if (_psModify != null)
                {
                    _psModify.Visible = false;
                }
                if (_psPipe != null)
                {
                    _psPipe.Visible = false;
                }
                if (_psGrid != null)
                {
                    _psGrid.Visible = false;
                }
            }
        }

        /// <summary>
        /// On unload, when the bRevmo8CommandIssued counter is above zero, it is passed to Pingal
        /// along with the stored email, the ACADVER value and a product tag; any failure is
        /// swallowed.
        /// </summary>
        public void Terminate()
        {
            try
            {
                if (LINKo7PLANTGV.bRevmo8CommandIssued > 0)
                {
                    string acadver = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER");
                    TerrainView o = new TerrainView("", "", "");
                    o.Pingal(LINKo7PLANTGV.bRevmo8CommandIssued, LINKo7PLANTGV.Email, acadver, "PLANTo3-ACAD");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the tab only when the ribbon palette set, its control and at least one tab all
        /// exist. Otherwise it returns and relies on a later trigger: the idle pass, a workspace
        /// change, ribbon palette activation or a workspace load.
        /// </summary>
        public static void LoadRibbon()
        {
            if (RibbonServices.RibbonPaletteSet != null &&
                RibbonServices.RibbonPaletteSet.RibbonControl != null &&
                RibbonServices.RibbonPaletteSet.RibbonControl.Tabs.Count > 0)
            {
                Ribbon objRibbon = new Ribbon();
                objRibbon.CreateLINKo7PLANTRibbonTab(RibbonServices.RibbonPaletteSet.RibbonControl);
            }
        }
        
        /// <summary>
        /// The first call creates, fills and shows the palette; every later call flips its
        /// visibility. Example: the palette is hidden and LevelViewDocChanges is true, so a call
        /// shows it, refreshes the pane and clears the flag; a later show with the flag false skips
        /// the refresh.
        /// </summary>
        public static void LoadViewPalette()
        {
            try
            {
                if (_ps != null)
                {
                    _ps.Visible = !_ps.Visible;
                    if (_ps.Visible &&
                        _LevelCreationView != null &&
                        LINKo7PLANTGV.LevelViewDocChanges)
                    {
                        _LevelCreationView.RefreshPane();
                        LINKo7PLANTGV.LevelViewDocChanges = false;
                    }
                    return;
                }
                // The fixed GUID identifies this palette set to AutoCAD, which uses it to keep the
                // set's layout between sessions.
                _ps = new PaletteSet("[PLANTo3]LevelView",
                                    new Guid("{160B62BC-75BC-4728-B45C-D119EE564FC2}"));
                _ps.Size = new System.Drawing.Size(400, 600);
                _ps.DockEnabled = DockSides.Left | DockSides.Right;
                _ps.Load += new PalettePersistEventHandler(ps_Load);
                _ps.Save += new PalettePersistEventHandler(ps_Save);

                // The view is refreshed before it is added, so the palette's first display already
                // shows current data.
                _LevelCreationView = new LevelCreationView_Pro();
                _LevelCreationView.RefreshPane();
                _ps.AddVisual("LevelView",
                                            _LevelCreationView);
                _ps.Visible = true;

            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 21: " + ex.Message);
            }
        }

        private static void _psAnalysis_PaletteActivated(object sender, PaletteActivatedEventArgs e)
        {
        }

        private static void _psAnalysis_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
        }

        private static void _psModel_PaletteActivated(object sender, PaletteActivatedEventArgs e)
        {
        }

        private static void _psModel_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
        }

        private static void ps_Load(Object sender, PalettePersistEventArgs e)
        {
        }

        private static void ps_Save(Object sender, PalettePersistEventArgs e)
        {
        }

        /// <summary>
        /// The document that is current at load time is set up directly, because DocumentCreated
        /// reports only documents created afterwards. An exception partway through is swallowed,
        /// which leaves the remaining hooks unregistered.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Starts each load with an empty list of activated documents.
                LINKo7PLANTGV.DocumentsActivated.Clear();
                Application.Idle += new EventHandler(Application_idle);
                Application.SystemVariableChanged += new SystemVariableChangedEventHandler(acApp_SystemVariableChanged);
                var DocMan = Application.DocumentManager;
                RibbonServices.RibbonPaletteSetCreated += RibbonServices_RibbonPaletteSetCreated;
                // Two handlers listen to DocumentBecameCurrent; callback_DocumentActivated has an
                // empty body, so DocMan_DocumentBecameCurrent does the work.
                DocMan.DocumentBecameCurrent += new DocumentCollectionEventHandler(callback_DocumentActivated);
                DocMan.DocumentCreated += new DocumentCollectionEventHandler(callback_DocumentCreated);
                DocMan.DocumentToBeDestroyed += new DocumentCollectionEventHandler(callback_DocumentTobeDestroyed);
                DocMan.DocumentBecameCurrent += new DocumentCollectionEventHandler(DocMan_DocumentBecameCurrent);
                Document currentdoc = DocMan.CurrentDocument;
                if (currentdoc != null)
                {
                    SetDocandDB(currentdoc);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// SetDocandDB already calls AddEvents when the document has a window; this second call
        /// runs the globals update even for a windowless document.
        /// </summary>
        private void DocMan_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            SetDocandDB(e.Document);
            AddEvents(e.Document);
        }

        /// <summary>
        /// Detaches itself after the first idle pass that finds the ribbon flag unset. If
        /// LoadRibbon throws, the removal is skipped and the next idle pass tries again. Removing
        /// with a new delegate works because delegates compare equal by target and method.
        /// </summary>
        public void Application_idle(Object sender, EventArgs e)
        {
            try
            {
                if (!LINKo7PLANTGV.LINKo7RibbonIsLoaded)
                {
                    LoadRibbon();
                    Application.Idle -= new EventHandler(Application_idle);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A workspace switch changes WSCURRENT, which triggers another LoadRibbon pass.
        /// </summary>
        private static void acApp_SystemVariableChanged(Object sender, SystemVariableChangedEventArgs e)
        {
            if (e.Name == "WSCURRENT")
            {
                LoadRibbon();
            }
        }

        /// <summary>
        /// Runs when the ribbon palette set is created after load. It hooks workspace loading and
        /// palette activation so that LoadRibbon gets another chance once the ribbon has tabs.
        /// </summary>
        private void RibbonServices_RibbonPaletteSetCreated(Object sender, System.EventArgs e)
        {
            (sender as RibbonPaletteSet).WorkspaceLoaded +=
                    new EventHandler(RibbonPaletteSet_WorkspaceLoaded);
            (sender as RibbonPaletteSet).PaletteActivated +=
                    new PaletteActivatedEventHandler(Ribbon_PaletteActivated);
        }

        private void Ribbon_PaletteActivated(Object sender, PaletteActivatedEventArgs e)
        {
            LoadRibbon();
        }

        private void RibbonPaletteSet_WorkspaceLoaded(Object sender, System.EventArgs e)
        {
            LoadRibbon();
        }
        public static PaletteSet _psPipe = null;

        public static PipingView _PipingView = null;
        /// <summary>
        /// Follows the same create-or-toggle pattern as LoadViewPalette, keyed on
        /// PipingViewDocChanges.
        /// </summary>
        public static void LoadPipePalette()
        {
            try
            {
                // The pane is refreshed on reopen only when the document changed while it was hidden.
                if (_psPipe != null)
                {
                    _psPipe.Visible = !_psPipe.Visible;
                    if (_psPipe.Visible &&
                        _PipingView != null &&
                        LINKo7PLANTGV.PipingViewDocChanges)
                    {
                        _PipingView.RefreshPallete();
                        LINKo7PLANTGV.PipingViewDocChanges = false;
                    }
                    return;
                }
                _psPipe = new PaletteSet("[Planto3]PipingView",
                                    new Guid("{FC56C7E1-6023-489B-8716-421160B3D6D4}"));

                _psPipe.Size = new System.Drawing.Size(400, 600);
                _psPipe.DockEnabled = DockSides.Left | DockSides.Right;
                _psPipe.Load += new PalettePersistEventHandler(ps_Load);
                _psPipe.Save += new PalettePersistEventHandler(ps_Save);
                _PipingView = new PipingView();
                _psPipe.AddVisual("PipingView", (Visual)_PipingView);
                // Here the view is added before it is refreshed, unlike the level palette; this is
                // its only refresh on creation.
                _PipingView.RefreshPallete();
                _psPipe.Visible = true;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 22: " + ex.Message);
            }
        }

        /// <summary>
        /// Second tab of the grid palette; it receives its levels from the column-grid view when
        /// that tab is activated.
        /// </summary>
        public static FrameViewManual m_FrameViewManual = null;

        private static GridView_Pro _ColumnGridsView = null;
        /// <summary>
        /// Create-or-toggle like the other palettes, except that this set holds two views:
        /// ColumnGrid and ManualFrameView.
        /// </summary>
        public static void LoadGridPalette()
        {
            try
            {
                if (_psGrid != null)
                {
                    _psGrid.Visible = !_psGrid.Visible;
                    if (_psGrid.Visible &&
                        _ColumnGridsView != null &&
                        LINKo7PLANTGV.GridViewDocChanges)
                    {
                        _ColumnGridsView.Refresh();
                        LINKo7PLANTGV.GridViewDocChanges = false;
                    }
                    return;
                }
                _psGrid = new PaletteSet("[PLANTo3]ColumnGrid",
                                    new Guid("{10D4918C-865A-4FA0-B174-E5BFD75A5433}"));
                _psGrid.Size = new System.Drawing.Size(400, 600);
                _psGrid.DockEnabled = DockSides.Left | DockSides.Right;
                _psGrid.Load += new PalettePersistEventHandler(ps_Load);
                _psGrid.Save += new PalettePersistEventHandler(ps_Save);
                _psGrid.StateChanged += new PaletteSetStateEventHandler(_psGrid_StateChanged);
                _psGrid.PaletteActivated += new PaletteActivatedEventHandler(_psGrid_PaletteActivated);

                // The column-grid view is not refreshed at creation; it refreshes later through
                // SetDocandDB while visible, or on a reopening toggle while GridViewDocChanges is
                // set.
                _ColumnGridsView = new GridView_Pro();
                _psGrid.AddVisual("ColumnGrid",
                                            _ColumnGridsView);

                m_FrameViewManual = new FrameViewManual();
                m_FrameViewManual.RefreshPallete();
                _psGrid.AddVisual("ManualFrameView",
                                            m_FrameViewManual);

                _psGrid.Visible = true;
                // Selects the first tab, ColumnGrid, since it was added first.
                _psGrid.Activate(0);

            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 23: " + ex.Message);
            }
        }

        private static PaletteSet _psModify = null;
        public static ModifyView m_ModifyView = null;
        /// <summary>
        /// Same create-or-toggle pattern keyed on ModifyViewDocChanges; on creation the view is
        /// refreshed after the palette is shown rather than before it is added.
        /// </summary>
        public static void LoadModifyPalette()
        {
            try
            {
                if (_psModify != null)
                {
                    _psModify.Visible = !_psModify.Visible;
                    if (_psModify.Visible &&
                       m_ModifyView != null &&
                       LINKo7PLANTGV.ModifyViewDocChanges)
                    {
                        m_ModifyView.Refresh();
                        LINKo7PLANTGV.ModifyViewDocChanges = false;
                    }
                    return;
                }
                _psModify = new PaletteSet("[PLANTo3]Modify",
                                    new Guid("{987EF785-C121-46CA-B6F9-14E5A778A15F}"));
                _psModify.Size = new System.Drawing.Size(400, 600);
                _psModify.DockEnabled = DockSides.Left | DockSides.Right;
                _psModify.Load += new PalettePersistEventHandler(ps_Load);
                _psModify.Save += new PalettePersistEventHandler(ps_Save);
                _psModify.StateChanged += new PaletteSetStateEventHandler(_psModify_StateChanged);
                _psModify.PaletteActivated += new PaletteActivatedEventHandler(_psModify_PaletteActivated);
                m_ModifyView = new ModifyView();
                _psModify.AddVisual("Modify", m_ModifyView);
                _psModify.Visible = true;
                m_ModifyView.Refresh();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 24: " + ex.Message);
            }
        }

        private static void _psModify_PaletteActivated(object sender, PaletteActivatedEventArgs e)
        {
        }

        private static void _psModify_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
        }

        /// <summary>
        /// Switching to the ManualFrameView tab copies the current level list from the grid view
        /// into the frame view, so both tabs work from the same levels. Activating any other tab,
        /// or either view being null, changes nothing.
        /// </summary>
        private static void _psGrid_PaletteActivated(object sender, PaletteActivatedEventArgs e)
        {
            if (e.Activated.Name.Equals("ManualFrameView") &&
                m_FrameViewManual != null &&
                _ColumnGridsView != null)
            {
                List<LINKo7Level> buildinglevels = _ColumnGridsView.GetLevels();
                m_FrameViewManual.SetLevels(buildinglevels);
            }
        }

        private static void _psGrid_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
        }

        private void callback_DocumentActivated(Object sender, DocumentCollectionEventArgs e)
        {
        }

        
        /// <summary>
        /// Both document handlers route through here. With an open current document, each tracker
        /// is built on the first pass and re-collected and re-run on later passes. Then all four
        /// change flags are raised and every visible view is refreshed with its flag cleared.
        /// Exceptions are swallowed.
        /// </summary>
        private void SetDocandDB(Document doc)
        {
            try
            {
                var DocMan = Application.DocumentManager;
                // With no current document nothing is tracked or refreshed, and only the hide step
                // runs.
                if (DocMan.Count == 0 || DocMan.CurrentDocument == null)
                {
                    HidePalettes();
                }
                else if (DocMan.CurrentDocument != null && DocMan.Count > 0)
                {
                    // The first pass only constructs the tracker; collectAllDocs and Do run on
                    // later passes.
                    if (this._ManageDoc == null)
                    {
                        _ManageDoc = new DocumentEvents();
                    }
                    else
                    {
                        this._ManageDoc.collectAllDocs();
                        this._ManageDoc.Do();
                    }

                    if (this._ManageDB == null)
                    {
                        this._ManageDB = new DatabaseEvents();
                    }
                    else
                    {
                        this._ManageDB.collectAllDbs();
                        this._ManageDB.Do();
                    }
                    // All flags are raised first, then cleared just for panes refreshed now, so
                    // hidden panes refresh the next time they are toggled open.
                    LINKo7PLANTGV.LevelViewDocChanges = true;
                    LINKo7PLANTGV.GridViewDocChanges = true;
                    LINKo7PLANTGV.ModifyViewDocChanges = true;
                    LINKo7PLANTGV.PipingViewDocChanges = true;

                    if (_psGrid != null)
                    {
                        if (_psGrid.Visible && _ColumnGridsView != null)
                        {
                            _ColumnGridsView.Refresh();
                            LINKo7PLANTGV.GridViewDocChanges = false;
                        }
                    }
                    if (_ps != null)
                    {
                        if (_ps.Visible && _LevelCreationView != null)
                        {
                            _LevelCreationView.RefreshPane();
                            LINKo7PLANTGV.LevelViewDocChanges = false;
                        }
                    }
                    if (_psModify != null)
                    {
                        if (_psModify.Visible && m_ModifyView != null)
                        {
                            m_ModifyView.Refresh();
                            LINKo7PLANTGV.ModifyViewDocChanges = false;
                        }
                    }
                    if (_psPipe != null)
                    {
                        if (_psPipe.Visible && _PipingView != null)
                        {
                            _PipingView.RefreshPallete();
                            LINKo7PLANTGV.PipingViewDocChanges = false;
                        }
                    }
                }
                // Reached from both branches above; the passed document, not necessarily the
                // current one, decides between updating globals and hiding palettes.
                if (doc != null && doc.Window != null)
                {
                    AddEvents(doc);
                }
                else
                {
                    HidePalettes();
                }
            }
            catch
            {
            }
        }
    }
}
