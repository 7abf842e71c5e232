/*
 * Hooks a Revit add-in into the host: OnStartup subscribes document, view and idle handlers and
 * builds the ribbon. Once Revit reports initialization, two dockable panes are created around one
 * shared external event and request handler. Handlers keep the globals in LINKo7GV and
 * LINKo7CurrentGlobalVars on the current document and refresh, hide or wake the panes; the first
 * setup call hides both panes, and later ones refresh only visible panes. The idle handler watches
 * single-element selections to highlight filtered elements, and deletes a saved element one idle
 * pass after a duplicate flag is raised. Helper classes store string settings in the registry and
 * lay out the ribbon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Principal;
using FenveLor.Views;
using FenveLor.HelperClasses;
using FenveLor.Events;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Microsoft.Win32;
using FenveLor.Models;
using MDCXDATAo1.XDATAo1;
using Document = Autodesk.Revit.DB.Document;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Application_Event_Args = Autodesk.Revit.UI.Events.IdlingEventArgs;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using Color = Autodesk.Revit.DB.Color;

namespace FenveLor
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the add-in, so code that edits
    /// the model, such as the deletion in the idle handler, starts its own Transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class PLANTo3Application : IExternalApplication
    {
        /// <summary>
        /// Set to this instance in OnStartup. The idle handler calls HighlightFilterElement through
        /// it, so it is null until startup has run.
        /// </summary>
        public static PLANTo3Application _app = null;

        /// <summary>
        /// Kept from OnStartup so the document event handlers stay attached to the same controlled
        /// application object.
        /// </summary>
        private static Autodesk.Revit.ApplicationServices.ControlledApplication m_CtrlApp;
        /// <summary>
        /// Saved in OnStartup and needed later by RegisterRevmoPanes and the Is...Available checks
        /// to register dockable panes; pane registration fails if it is still null.
        /// </summary>
        private UIControlledApplication _UIControlledApplication;

        public static PLANTo3Application Instance => _app;

        /// <summary>
        /// Both pane objects stay null until OnApplicationInitialized calls RegisterRevmoPanes,
        /// which is why most methods below check them for null before use.
        /// </summary>
        private ModifyView _ModifyExistingViewPane;
        private ImportView _ImportViewPane;

        /// <summary>
        /// Two-step delete flag: it is set on one idle pass when the saved state asks to continue a
        /// duplicate, and consumed on a later pass that deletes the saved element.
        /// </summary>
        private bool bNextTimeDelete = false;
        /// <summary>
        /// Guards the trial use count so IsDateTime increments it at most once per Revit session,
        /// however often it is called.
        /// </summary>
        internal static bool m_bAlreadySet;

        #region Property UIApplication  
        /// <summary>
        /// Replaced on every idle pass from the event sender and on document open or creation, so
        /// it holds the most recent UIApplication seen.
        /// </summary>
        internal static UIApplication _uiapp = null;    //INTERNAL static variable
        #endregion
        #region Property Common variable
        /// <summary>
        /// False until the first setup or refresh hides both panes; after that RefreshPalettes
        /// switches from hiding to refreshing visible panes.
        /// </summary>
        private bool _bAllPlatettesHidden = false;  //EXTERNAL variable

        #endregion
        #region Property polling bool
        /// <summary>
        /// Becomes true on the first idle pass that supplies a UIApplication. SetupCurrentDocument
        /// does nothing before that, so documents opened before Revit first goes idle skip pane
        /// setup.
        /// </summary>
        private bool _bStarted = false;    //just for polling
        #endregion
        /// <summary>
        /// Forwards filter lists to the modify pane with no null check, so it can only be called
        /// after RegisterRevmoPanes has created that pane; levels are passed second and line
        /// numbers third.
        /// </summary>
        public void UpdateModifyFilter(List<Topic> typesTopic, List<Topic> lineNumbersTopic, List<Topic> levelsTopic, List<Topic> MaterialTopic)
        {
            _ModifyExistingViewPane.UpdateModifyFilter(typesTopic, levelsTopic, lineNumbersTopic, MaterialTopic);
        }
        /// <summary>
        /// When at least one tracked command ran this session, sends a usage ping with the command
        /// count, the stored email and the Revit login id. Any exception is swallowed, so shutdown
        /// always reports success.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            try
            {
                if (LINKo7GV.bRevmo8CommandIssued > 0)
                {
                    string User = LINKo7CurrentGlobalVars.m_UIApplication.Application.LoginUserId;
                    string URL = "";
                    string jsonString = "";
                    MDCXDATAo1.XDATAo1.TerrainView LLView = new MDCXDATAo1.XDATAo1.TerrainView(URL, jsonString, "PLANTo3-Revit");
                    LLView.Pingal(LINKo7GV.bRevmo8CommandIssued, LINKo7GV.Email, User, "PLANTo3-Revit");
                }
            }
            catch { }
            return Result.Succeeded;
        }

        /// <summary>
        /// Relists the import pane's items whenever a committed change carries a transaction named
        /// Delete Selection; any error is shown as Error 60.
        /// </summary>
        private void LINKo7CtrlApp_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            try
            {
                // LINKo7GV.Importpane is only assigned in ShowImportView, so the relist runs only
                // after the import pane has been toggled at least once, and both pane objects must
                // already exist.
                if (LINKo7GV.Importpane != null && _ModifyExistingViewPane!=null)
                {
                    if (LINKo7GV.Importpane.IsShown())
                    {
                        var transactionNames = e.GetTransactionNames();
                        foreach (string needName in transactionNames)
                        {
                            // ToUpper makes the match case-insensitive; a change carrying several
                            // matching names relists once per match.
                            if (needName.ToUpper().Equals("DELETE SELECTION"))
                            {
                                _ImportViewPane.ListSubItems();
                            }
                        }
                    }
                }

                IEnumerable<ElementId> addedElementIds = e.GetAddedElementIds();
                List<ElementId> eaddedElementIds = (List<ElementId>)addedElementIds;
                ICollection<ElementId> deletedElementIds = e.GetDeletedElementIds();
                ICollection<ElementId> modifiedElementsIds = e.GetModifiedElementIds();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 60: " + ex.Message);
            }
        }

        void selectionChangedWatcher_SelectionChanged(
  object sender, EventArgs e)
        {
        }

        public void CreateWindow()
        {
        }
        /// <summary>
        /// Panes are registered only after Revit signals that initialization is complete, not in
        /// OnStartup itself.
        /// </summary>
        private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            RegisterRevmoPanes();
        }

        private void LINKo7_CtrlApp_DocumentSaving(object sender, DocumentSavingEventArgs e)
        {
        }

        private void LINKo7_CtrlApp_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
        }
        private void LINKo7_CtrlApp_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
        }
        /// <summary>
        /// Second ViewActivated handler: on every activation, including a switch within the same
        /// document, it refreshes the global variables for the active view's document. Exceptions
        /// are ignored.
        /// </summary>
        public void LINKo7OnViewActivated(object sender, ViewActivatedEventArgs args)
        {
            try
            {
                Document CurrentDoc = args.CurrentActiveView.Document;

                UIApplication uiapp = new UIApplication(CurrentDoc.Application);
                Application app = uiapp.Application;

                // The cast yields null when the sender is not a UIApplication, and that null is
                // stored as-is.
                LINKo7CurrentGlobalVars.m_UIApplication = sender as UIApplication;
                
                LINKo7CurrentGlobalVars.Update(CurrentDoc);
            }
            catch (Exception ex1)
            {
            }
        }

        
        /// <summary>
        /// Runs the full switch only when the activated view belongs to a different document than
        /// the cached LINKo7GV.Doc; activating another view of the same model returns at once.
        /// </summary>
        private void LINKo7application_ViewActivated(object sender, ViewActivatedEventArgs args)
        {
            if (LINKo7GV.Doc != null)
            {
                if(args.Document.Equals(LINKo7GV.Doc))
                return;
            }
            // Order matters: the UI document is read from the UIApplication set just before, and
            // LINKo7GV.Doc is taken from that UI document so the next activation can compare
            // against it.
            LINKo7CurrentGlobalVars.m_UIApplication = sender as UIApplication;
            LINKo7CurrentGlobalVars.m_UIDocument = LINKo7CurrentGlobalVars.m_UIApplication.ActiveUIDocument;
            LINKo7GV.Doc = LINKo7CurrentGlobalVars.m_UIDocument.Document;
            LINKo7CurrentGlobalVars.Update(args.Document);
            // On the first call this hides the panes; later it refreshes the visible ones for the
            // newly active document.
            RefreshPalettes(args.Document);
        }

        private void LINKo7_CtrlApp_ElementTypeDuplicated(object sender, ElementTypeDuplicatedEventArgs e)
        {
                
        }

        /// <summary>
        /// Trial check: returns true while the stored use count is below 100 and today is before
        /// the install date plus 30 days, putting the remaining days in numds. Example: installed
        /// ten days ago with a count of 40 gives numds 20, and the count becomes 41 the first time
        /// this runs in the session.
        /// </summary>
        internal static bool IsDateTime(ref int numds)
        {
            try
            {
                // CreateSubKey opens the key or creates it empty, so a missing key shows up as
                // missing values below rather than as null.
                RegistryKey trialKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Notepad");
                if (trialKey != null)
                {
                    string csUseCount = (string)trialKey.GetValue("iLineStyleSizeCtrls2");
                    string csInstallDate = (string)trialKey.GetValue("iTextSizeCtrls2");
                    if (csUseCount != null && csInstallDate != null)
                    {
                        // The install date is stored as an OLE Automation date string. Both values
                        // are cast to string, so a value of another registry type throws and falls
                        // to the catch as Error 61.
                        LINKo7GV.installDate = System.DateTime.FromOADate(Convert.ToDouble(csInstallDate));
                        LINKo7GV.expDate = LINKo7GV.installDate.AddDays(30);
                        int useCount = Convert.ToInt32(csUseCount);
                        // Both limits are inclusive: a count of 100, or a date equal to the expiry
                        // day, already fails.
                        if (useCount >= 100 || System.DateTime.Today >= LINKo7GV.expDate)
                        {
                            return false;
                        }
                        // The install date, expiry date and remaining span are also kept in
                        // LINKo7GV fields, not only returned through numds.
                        LINKo7GV.tspan = LINKo7GV.expDate - System.DateTime.Today;
                        numds = LINKo7GV.tspan.Days;
                        // Only the first successful call per session writes the incremented count
                        // back; later calls return true without touching the registry.
                        if (m_bAlreadySet == false)
                        {
                            useCount++;
                            trialKey.SetValue("iLineStyleSizeCtrls2", Convert.ToString(useCount), RegistryValueKind.String);
                            m_bAlreadySet = true;
                        }
                        return true;
                    }
                    // Reached when either value is missing; the caller gets false.
                    GeneralUtils.DisplayMessage("Your LINKo7 Installation has been corrupted. Please contact us info@support.example");
                    return false;
                }
                GeneralUtils.DisplayMessage("Your LINKo7 Installation has been corrupted. Please contact us info@support.example");
                return false;
            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error 61: " + ex1.Message);
                return false;
            }
        }

        /// <summary>
        /// Entry point Revit calls when loading the add-in. It stores the controlled application,
        /// subscribes every handler, builds the ribbon and records the start time; any exception is
        /// shown as Error 62 and reported as Failed.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            try
            {
                _UIControlledApplication = application;
                application.ControlledApplication.ApplicationInitialized +=
                    OnApplicationInitialized;

                
                //Singleton class - the only instance of the application object
                _app = this;

                //register a ViewActivated event Handler to save and load settings when user enters a new model
                application.ViewActivated += LINKo7application_ViewActivated;

                //save a reference to the controlled application object
                m_CtrlApp = application.ControlledApplication;

                m_CtrlApp.DocumentClosed += LINKo7_CtrlApp_DocumentClosed; 
                m_CtrlApp.DocumentSaving += LINKo7_CtrlApp_DocumentSaving;
                m_CtrlApp.DocumentClosing += LINKo7_CtrlApp_DocumentClosing;
                m_CtrlApp.ElementTypeDuplicated += LINKo7_CtrlApp_ElementTypeDuplicated;
                m_CtrlApp.DocumentChanged += LINKo7CtrlApp_DocumentChanged;
                m_CtrlApp.DocumentOpened += LINKo7CtrlApp_DocumentOpened;
                // Idling drives the selection watching and the deferred delete, and supplies the
                // UIApplication that first marks the add-in as started.
                application.Idling += LINKo7application_Idling;
                // A second ViewActivated handler; both run on each activation, and the one above
                // returns early when the document has not changed.
                application.ViewActivated += LINKo7OnViewActivated;
                
                application.ControlledApplication.DocumentCreated += DocumentCreated;

                LinkoRibbonTab CreateRibbonTab = new LinkoRibbonTab();
                CreateRibbonTab.CreateLINKo7Tab(_UIControlledApplication);    //only create tab once when app starts

                LINKo7GV.StartTime = System.DateTime.Now;

                return Result.Succeeded;
            }

            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 62: " + ex.Message);
                return Result.Failed;
            }
        }
        /// <summary>
        /// Highlights the element stored in the saved state through the modify pane, and does
        /// nothing before that pane exists.
        /// </summary>
        public void HighlightFilterElement()
        {
            try
            {
                if(_ModifyExistingViewPane != null)
                {
                    _ModifyExistingViewPane.HighlightElement();
                }
            }
            catch (Exception exDB)
            {
                GeneralUtils.DisplayMessage("Error 63: " + exDB.Message);

            }
        }
        /// <summary>
        /// Both wake methods forward to the import pane and do nothing while it is null; failures
        /// show as Error 64 or 65.
        /// </summary>
        public void WakeImportView()
        {
            try
            {
                if (_ImportViewPane != null)
                {
                    _ImportViewPane.WakeUp();
                }
            }
            catch (Exception exDB)
            {
                GeneralUtils.DisplayMessage("Error 64: " + exDB.Message);

            }
        }
        public void WakeImportView1()
        {
            try
            {
                if (_ImportViewPane != null)
                {
                    _ImportViewPane.WakeUp1();
                }
            }
            catch (Exception exDB)
            {
                GeneralUtils.DisplayMessage("Error 65: " + exDB.Message);

            }
        }
        /// <summary>
        /// Same pattern for the modify pane, reporting Error 66.
        /// </summary>
        public void WakeExistingModelingViewUp()
        {
            try
            {
                if (_ModifyExistingViewPane != null)
                {
                    _ModifyExistingViewPane.WakeUp();   
                }
   
            }
            catch (Exception exDB)
            {
                GeneralUtils.DisplayMessage("Error 66: " + exDB.Message);

            }
        }

        /// <summary>
        /// Runs whenever Revit is idle. Each guard below returns early, so the work after them
        /// needs a UIApplication sender, an open document, the saved controlled application and
        /// exactly one selected element.
        /// </summary>
        private void LINKo7application_Idling(object sender, IdlingEventArgs e)
        {
            _uiapp = sender as UIApplication;
            if (_uiapp == null)
                return;

            if (_bStarted == false)
            {
                _bStarted = true;
            }
            if (_uiapp.ActiveUIDocument == null)
                return;
            if (_uiapp.ActiveUIDocument.Document == null)
                return;

            if (_UIControlledApplication == null)
                return;

            ICollection<ElementId> selectionIds = _uiapp.ActiveUIDocument.Selection.GetElementIds();

            // Everything below, including the pending delete, waits for a pass where exactly one
            // element is selected.
            if (selectionIds.Count != 1)
                return;
            // The loop body runs once because the count is exactly one; the id is stored before
            // HighlightFilterElement reads it through the singleton.
            if (LINKo7CurrentGlobalVars._savedState.IsFilterOn)
            {
                foreach (ElementId id in selectionIds)
                {
                    LINKo7CurrentGlobalVars._savedState.m_SeclectedId = id;
                    PLANTo3Application._app.HighlightFilterElement();
                }
            }

            // Second step of the deferred delete. Trace: pass 1 sees bDuplicateContinue and arms
            // bNextTimeDelete; pass 2 clears both flags, deletes the single saved id and clears
            // the selection; pass 3 does not re-arm unless something sets bDuplicateContinue
            // again.
            if (bNextTimeDelete)
            {
                bNextTimeDelete = false;
                LINKo7CurrentGlobalVars._savedState.bDuplicateContinue = false;
                if (LINKo7CurrentGlobalVars._savedState.m_SeclectedIds.Count == 1)
                {
                    // Uses LINKo7GV.Doc, the document cached by the view switch, not the active
                    // document read above; a failed delete rolls the transaction back.
                    using (Transaction t = new Transaction(LINKo7GV.Doc))
                    {
                        if (t.Start("Anonomus") == TransactionStatus.Started)
                        {
                            try
                            {
                                LINKo7GV.Doc.Delete(LINKo7CurrentGlobalVars._savedState.m_SeclectedIds[0]);
                                t.Commit();
                            }
                            catch
                            {
                                t.RollBack();
                            }
                        }
                    }
                }
                try
                {
                    // The saved list is cleared first and then applied, which empties Revit's
                    // selection; any failure here is ignored.
                    LINKo7CurrentGlobalVars._savedState.m_SeclectedIds.Clear();
                    LINKo7CurrentGlobalVars.m_UIDocument.Selection.SetElementIds(LINKo7CurrentGlobalVars._savedState.m_SeclectedIds);
                }
                catch
                {

                }
            }
            if (LINKo7CurrentGlobalVars._savedState.bDuplicateContinue)
            {
                bNextTimeDelete=true;
            }

            if (LINKo7CurrentGlobalVars._savedState.IsConnected)
            {
                if (Directory.Exists(LINKo7CurrentGlobalVars._savedState.ActiveSharedFolder) == false)
                    return;
            }
        }
        /// <summary>
        /// Points _uiapp at the opened document's application and runs the shared setup; errors are
        /// ignored.
        /// </summary>
        private void LINKo7CtrlApp_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            try
            {
                if(e.Document!=null)
                {
                     _uiapp = new UIApplication(e.Document.Application);
                    SetupCurrentDocument(e.Document);
                }
            }
            catch { }
            
            }
        /// <summary>
        /// Creates one RequestHandler and one ExternalEvent and gives the same pair to both panes,
        /// so requests from either pane are raised through a single event. Each pane is registered
        /// under its own PaneId and title.
        /// </summary>
        public void RegisterRevmoPanes()
        {
            try
            {
                RequestHandler RequestHandler = new RequestHandler();
                // An ExternalEvent lets work triggered from the modeless pane UI run later inside
                // Revit's API context, where the handler's Execute is called.
                ExternalEvent ExternalEvent = ExternalEvent.Create(RequestHandler);

                _ModifyExistingViewPane = new ModifyView(ExternalEvent, RequestHandler);
                _UIControlledApplication.RegisterDockablePane(ModifyView.PaneId, "[Planto3] Modify Elements", _ModifyExistingViewPane);

                _ImportViewPane = new ImportView(ExternalEvent, RequestHandler);
                _UIControlledApplication.RegisterDockablePane(ImportView.PaneId, "[Planto3] Import", _ImportViewPane);
            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error 67: " + ex1.Message);
            }
            
        }

        /// <summary>
        /// Reports whether the modify pane can be used. Availability here means that reading
        /// IsVisible did not throw; the value read is discarded.
        /// </summary>
        private bool IsModifyElementViewAvailable()
        {
            try
            {
                if (_ModifyExistingViewPane == null)
                {
                    _UIControlledApplication.RegisterDockablePane(ModifyView.PaneId, "[Planto3] Modify Element", _ModifyExistingViewPane);
                }

                bool constatus = true;
                try
                {
                    //while sysnching it can have a mad problem
                    var isvis = _ModifyExistingViewPane.IsVisible;
                }
                catch (Exception exconnect)
                {
                    constatus = false;
                }
                return constatus;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Same probe for the import pane, except that an exception from the registration step is
        /// not caught here and reaches the caller's catch.
        /// </summary>
        private bool IsImportViewAvailable()
        {
            if (_ImportViewPane == null)
            {
                _UIControlledApplication.RegisterDockablePane(ImportView.PaneId, "[Planto3] Import", _ImportViewPane);
            }

            bool constatus = true;
            try
            {
                //while sysnching it can have a mad problem
                var isvis = _ImportViewPane.IsVisible;
            }
            catch (Exception exconnect)
            {
                constatus = false;
            }
            return constatus;
        }
        /// <summary>
        /// Toggles the modify pane: a hidden pane is refreshed with LINKo7GV.Doc and shown, and a
        /// shown pane is hidden; errors show as Error 68.
        /// </summary>
        public void ShowModifyElementView(UIApplication uiapp)
        {
            try
            {
                if (IsModifyElementViewAvailable())
                {
                    DockablePane dockablePane = uiapp.GetDockablePane(ModifyView.PaneId);

                    if (dockablePane != null)
                    {
                        if (dockablePane.IsShown() == false)
                        {
                            _ModifyExistingViewPane.RefreshPallete(LINKo7GV.Doc);
                            dockablePane.Show();
                        }
                        else
                            dockablePane.Hide();
                    }
                }
            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error 68: " + ex1.Message);
            }
            
           
         }

        /// <summary>
        /// Toggles the import pane like ShowModifyElementView, but refreshes with the active
        /// document. It also stores the pane handle in LINKo7GV.Importpane, which the
        /// DocumentChanged handler needs before it can relist.
        /// </summary>
        public void ShowImportView(UIApplication uiapp)
        {
            try
            {
                if (IsImportViewAvailable())
                {
                    LINKo7GV.Importpane = uiapp.GetDockablePane(ImportView.PaneId);

                    if (LINKo7GV.Importpane != null)    
                    {
                        if (LINKo7GV.Importpane.IsShown() == false)
                        {
                            _ImportViewPane.RefreshPallete(uiapp.ActiveUIDocument.Document);
                            LINKo7GV.Importpane.Show();
                        }
                        else 
                        {
                            LINKo7GV.Importpane.Hide(); 
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error 69: " + ex1.Message);
            }
          
        }


        #region Private helper methods
        /// <summary>
        /// Shared by document open and creation. It does nothing until the first idle pass has set
        /// _bStarted, or when the document comes from the library.
        /// </summary>
        private void SetupCurrentDocument(Document doc)
        {
            if (_bStarted == false)
                return;

            if (LINKo7GV.OpenFromLibrary)
                return;


            // The first qualifying call hides both panes; RefreshPalettes then sees the flag set
            // and refreshes only panes that are still visible.
            if (_bAllPlatettesHidden == false)
            {
                
                HideModelingView(LINKo7CurrentGlobalVars.m_UIApplication);
                _bAllPlatettesHidden = true;
            }
            RefreshPalettes(doc);
        }
        /// <summary>
        /// Mirrors the open handler without a try block of its own; failures in hiding or
        /// refreshing are absorbed inside HideModelingView and RefreshPalettes.
        /// </summary>
        public void DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            if (e.Document != null)
            {
                _uiapp = new UIApplication(e.Document.Application);
            }

            SetupCurrentDocument(e.Document);
        }
        /// <summary>
        /// Hides both panes in separate try blocks, so a failure on one does not stop the other;
        /// the availability checks may register a pane first.
        /// </summary>
        public void HideModelingView(UIApplication uiapp)
        {
            try
            {
                if (IsModifyElementViewAvailable())
                {
                    DockablePane dockablePane = uiapp.GetDockablePane(ModifyView.PaneId);
                    if (dockablePane != null)
                    {
                        dockablePane.Hide();
                    }
                }
            }
            catch { }
            try
            {
                if (IsImportViewAvailable())
                {
                    DockablePane dockablePane = uiapp.GetDockablePane(ImportView.PaneId);
                    if (dockablePane != null)
                    {
                        dockablePane.Hide();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// The first call hides both panes instead of refreshing. Later calls refresh a pane only
        /// if it is visible and its LINKo7GV switch (Import or Modify) is on; all exceptions are
        /// swallowed.
        /// </summary>
        private void RefreshPalettes(Document doc)
        {
            try
            {
                if (_bAllPlatettesHidden == false)
                {
                    HideModelingView(LINKo7CurrentGlobalVars.m_UIApplication);
                    _bAllPlatettesHidden = true;
                }
                else
                {
                    if (_ImportViewPane != null)
                    {
                        if (_ImportViewPane.IsVisible == true && LINKo7GV.Import)
                        {
                            _ImportViewPane.RefreshPallete(doc);
                        }
                    }

                    if (_ModifyExistingViewPane != null)
                    {
                        if (_ModifyExistingViewPane.IsVisible == true && LINKo7GV.Modify)
                        {
                            _ModifyExistingViewPane.RefreshPallete(doc);
                        }
                    }
                }
            }
            catch { }

        }
        #endregion
    }
    /// <summary>
    /// Stores and reads string settings under a per-section subkey of the product's Settings key in
    /// the current user hive.
    /// </summary>
    public static class VELRENIARegistry
    {
        /// <summary>
        /// CreateSubKey creates the section path if needed; failures show as Error 126.
        /// </summary>
        public static void WriteToRegistryVELRENIA(string csSection, string csKey, string csValue)
        {
            try
            {
                RegistryKey mdcrk = Registry.CurrentUser;
                mdcrk.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\PLANTo3\\Settings\\" + csSection).SetValue(csKey, RegistryValueKind.String);
                // This write stores csValue as a string under csKey, replacing whatever the line
                // above wrote.
                mdcrk.CreateSubKey("SOFTWARE\\VELRENIA Software Solutions LLC\\PLANTo3\\Settings\\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error 126: " + ex1.Message);
            }
        }

        /// <summary>
        /// Returns true only for a non-empty value. Registry.GetValue gives null when the section
        /// key does not exist, and the default empty string when only the value is missing; both
        /// leave csValue empty and return false. A non-string value fails the cast and lands in the
        /// catch as Error 125.
        /// </summary>
        public static bool ReadFromRegistryVELRENIA(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string csProductKeyPath = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection;
                csValue = (string)Registry.GetValue(csProductKeyPath, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                if (csValue.Length == 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error 125: " + ex1.Message);
                return false;
            }
        }

    }

    /// <summary>
    /// Builds the add-in's ribbon: one tab and one panel, both named PLANTo3, holding four large
    /// buttons bound to command classes in this assembly.
    /// </summary>
    public class LinkoRibbonTab
    {
        private UIControlledApplication _application;

        /// <summary>
        /// Creating a tab whose name already exists throws, which lands in the catch as Error 72
        /// and skips the buttons; OnStartup calls this once.
        /// </summary>
        public void CreateLINKo7Tab(UIControlledApplication application)
        {
            try
            {
                //Create a custom ribbon tab
                String tabName = "PLANTo3";

                _application = application;
                _application.CreateRibbonTab("PLANTo3");
                
                // Every button loads its command class by name from this assembly's file location.
                string Path = Assembly.GetExecutingAssembly().Location;

                //Add a new ribbon panel
                RibbonPanel LINKo7 = _application.CreateRibbonPanel(tabName, "PLANTo3");


                
                // The variable names are crossed: this one holds the Modify button and the next
                // holds Import. Buttons appear in AddItem order, so Import comes first, then
                // Modify, 3D and Help.
                PushButtonData LINKo7ImportButtonData = new PushButtonData("Modify", "Modify", Path, "FenveLor.Commands.ModifyLINKo7");
                LINKo7ImportButtonData.ToolTip = "Load modify pane";
                LINKo7ImportButtonData.LargeImage = LINKo7GV.GetEmbeddedImage("FenveLor.Image.Modifyrvt.png");
                ContextualHelp impmodel = new ContextualHelp(ContextualHelpType.Url, "https://help.example/planto3/revit/modifypane");
                LINKo7ImportButtonData.SetContextualHelp(impmodel);

                PushButtonData LINKo7ModifyButtonData = new PushButtonData("ImportLINKo7", "Import", Path, "FenveLor.Commands.ImportLINKo7");
                LINKo7ModifyButtonData.ToolTip = "Import PLANT3D AutoCAD File";
                LINKo7ModifyButtonData.LargeImage = LINKo7GV.GetEmbeddedImage("FenveLor.Image.Importrvt.png");
                impmodel = new ContextualHelp(ContextualHelpType.Url, "https://help.example/planto3/revit/importlinko7");
                LINKo7ModifyButtonData.SetContextualHelp(impmodel);

                LINKo7.AddItem(LINKo7ModifyButtonData);

                LINKo7.AddItem(LINKo7ImportButtonData);

                PushButtonData LINKo7ModifyButtonData1 = new PushButtonData("LINKo73D", "3D", Path, "FenveLor.Commands.Set3DView");
                LINKo7ModifyButtonData1.ToolTip = "3D View";
                LINKo7ModifyButtonData1.LargeImage = LINKo7GV.GetEmbeddedImage("FenveLor.Image.ThreeDrvt.png");
                impmodel = new ContextualHelp(ContextualHelpType.Url, "https://help.example/planto3/revit/3d");
                LINKo7ModifyButtonData1.SetContextualHelp(impmodel);

                LINKo7.AddItem(LINKo7ModifyButtonData1);

            
                // The Help button gets no contextual help link, unlike the three above.
                PushButtonData LINKo7ImportButtonData3 = new PushButtonData("LINKo7Help", "Help", Path, "FenveLor.Commands.LINKo7Help");
                LINKo7ImportButtonData3.ToolTip = "PLANTo3 Help";
                LINKo7ImportButtonData3.LargeImage = LINKo7GV.GetEmbeddedImage("FenveLor.Image.helprev.jpg");
                LINKo7.AddItem(LINKo7ImportButtonData3);
            }

            catch (Exception ex1)
            {
                GeneralUtils.DisplayMessage("Error 72: " + ex1.Message);
            }
        }
    }
   
   
}
