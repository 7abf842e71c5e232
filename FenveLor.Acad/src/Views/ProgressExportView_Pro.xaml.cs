/*
 * Runs a long plant export or read job on a BackgroundWorker behind a progress window and closes
 * the window when the job ends. The path constructor selects mode 0: each ExportEntity of every
 * database in LINKo7PLANTGV._databaseIds is opened in one transaction per database and added to a
 * shared ExportFile, which is then XML-serialized to the given path. The two Database constructors
 * select mode 1, which passes the database, plant filter list and _bPId to
 * GeneralUtils.SetAllPlantEntities to fill _allIds. The worker starts only after the window first
 * renders. Cancelling sets a plain bool field that the worker loop reads between entities.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using FenveLor.HelperClasses;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.ProcessPower.P3dUI;
using FenveLor.Models;
using System.Collections.ObjectModel;
using System.Windows.Controls;


namespace FenveLor.Views
{
	/// <summary>
	/// Interaction logic for ProgressExportView_Pro.xaml
	/// </summary>
	public partial class ProgressExportView_Pro : Window
	{
        /// <summary>
        /// Passed by ref to SetAllPlantEntities in mode 1, and used in ProgressChanged as the label
        /// total when _iCount is zero; the Database-and-flag constructor leaves it null.
        /// </summary>
        private List<SelectedEntity> _allIds = null;
        private List<Topic> _PlantFilterList = new List<Topic>();
        private Database acCurDb;
        private BackgroundWorker worker;
        /// <summary>
        /// Set on the UI thread by the Cancel button and polled by the worker between databases,
        /// between entities and before the file is written.
        /// </summary>
        private bool CancellationPending = false;
        private ExportFile _ExportFile = null;
        /// <summary>
        /// In mode 0 this is the sum of all export entities, used both as the progress bar maximum
        /// and as the label total; mode 1 leaves it at zero.
        /// </summary>
        private int _iCount = 0;
        private string _name = "", _FilePath = "", _filename = "";
        private List<ExportEntity> _AllExportEntity = new List<ExportEntity>();
        private ObjectIdCollection _DBIds;
        private bool _bVisible = false;
        public string serror = "";
        /// <summary>
        /// Running count of processed entities across all databases, never reset between databases,
        /// so it lines up with a maximum of _iCount.
        /// </summary>
        private int j = 0;
        /// <summary>
        /// Result read by callers: false after a cancel that is seen before writing or after a
        /// failed serialization, and left unchanged when there is nothing to export.
        /// </summary>
        public bool _bSccuess = true;
        private int mode = 0;
        public bool _bPId = false;

        /// <summary>
        /// The maximum is the total across databases, for example 120 + 80 entities gives a bar
        /// maximum of 200.
        /// </summary>
        public ProgressExportView_Pro(string FilePath)
        {
            InitializeComponent();
            _FilePath = FilePath;
            foreach (DatabaseIds dbid in LINKo7PLANTGV._databaseIds)
            {
                _iCount = _iCount + dbid._AllExportEnts.Count;
            }
            mode = 0;
            ProgressBar.Maximum = _iCount;
            _ExportFile = new ExportFile();
            _ExportFile.MixedMode = LINKo7PLANTGV.MixedMode;
            worker = new BackgroundWorker();
        }

        /// <summary>
        /// The filter topics are copied into a private list, so later adds or removes on the
        /// observable collection do not reach the worker.
        /// </summary>
        public ProgressExportView_Pro(Database Db, bool bVisible, ObservableCollection<Topic> plantFilterList) 
        {
            InitializeComponent();
            _bVisible = bVisible;
            foreach (Topic plant in plantFilterList)
            {
                _PlantFilterList.Add(plant);
            }
            this.acCurDb = Db;
            mode = 1;
            worker = new BackgroundWorker();
        }

        public ProgressExportView_Pro(List<SelectedEntity> ids, Database Db, ObservableCollection<Topic> plantFilterList)
        {
            InitializeComponent();
            foreach (Topic plant in plantFilterList)
            {
                _PlantFilterList.Add(plant);
            }
            this.acCurDb = Db;
            mode = 1;
            _allIds = ids;
            worker = new BackgroundWorker();
        }

        void Window_ContentRendered(object sender, EventArgs e)
        {
            // Handlers are attached and the worker is started here, so the work begins only once
            // the window has drawn.
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_iCount == 0)
            {
                _iCount = _allIds.Count;
            }
            // ProgressPercentage carries the absolute count j, not a percent.
            this.ProgressBar.Value = e.ProgressPercentage;
            if (mode == 0)
            {
                TextLabel.Text = "Exporting File:  " + _filename + "  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString() + "   " + _name;
            }
            else
            {
                TextLabel.Text = "Reading File:  " + _filename + "  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
            }
        }

        //********create a plnt file **********//
        private void CreateFile()
        {
            if (CancellationPending == true)
            {
                _bSccuess = false;
                return;
            }
            // Takes a reference to the entity list built up by the AddedAcadEntity and
            // AddEntityPlant calls.
            _AllExportEntity = _ExportFile._AllExportEntity;
            if (_AllExportEntity.Count > 0)
            {
                try
                {
                    _ExportFile.Tesselate = "";
                    if (LINKo7PLANTGV._bTesselateOnly == true)
                    {
                        _ExportFile.Tesselate = "WITH_TESSELATE";
                    }
                    // Protocol ID and source drawing are copied from the saved state's element
                    // data file into the export header.
                    _ExportFile.ProtoclID = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.ProtoclID;
                    _ExportFile.AcadFile = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.AcadFile;
                    _ExportFile.IncludeColor = "No";
                    if (LINKo7PLANTGV.bIncludeColor == true)
                    {
                        _ExportFile.IncludeColor = "Yes";
                    }
                    // Stamps the export with the local time at the moment of writing.
                    _ExportFile._time = DateTime.Now.ToString();
                    XmlSerializer serializer = new XmlSerializer(_ExportFile.GetType());
                    StreamWriter writer = new StreamWriter(_FilePath);
                    serializer.Serialize(writer, _ExportFile);
                    writer.Close();
                    _bSccuess = true;
                }
                catch (Exception)
                {
                    _bSccuess = false;
                }
            }
            else
            {
                // Nothing is written in this case.
                GeneralUtils.DisplayMessage("No entities were detected to export.");
            }
        }

        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs however the work ended, whether by completion, cancellation or an exception.
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (GeneralUtils.MessageAsk("Are you sure you want to cancel the operation?") == true)
            {
                CancellationPending = true;
                // The window closes at once, but the worker keeps running until it next reads the
                // flag.
                Close();
            }
        }

        private bool ProcessPlantEntities()
        {
            // The spec list is read once and shared by every AddEntityPlant call.
            StringCollection stringCollection = new UISettings().AllSpecs();
            foreach (DatabaseIds dbid in LINKo7PLANTGV._databaseIds)
            {
                if (CancellationPending == true)
                {
                    return false;
                }
                string _pathField = dbid.db.Filename; 
                _filename = Path.GetFileNameWithoutExtension(_pathField);
                int iNull = 0;

                // One read transaction per database is handed to the ExportFile so it can open
                // objects; it is never committed.
                using (Transaction tr = dbid.db.TransactionManager.StartTransaction())
                {                  
                    _ExportFile.SetTransaction(tr);
                    int count = 0;
                    foreach (ExportEntity plant in dbid._AllExportEnts)
                    {
                        try
                        {
                            iNull = iNull + 1;
                            // In quasi mode, once count passes 500, the rest of this database is
                            // skipped, so at most 501 entities are reported per database.
                            if (LINKo7PLANTGV.isquazi && count > 500)
                                continue;

                            ObjectId id = plant.ID;                            
                            if (GeneralUtils.IsValidID(id) == false)
                            {
                                continue;
                            }

                            if (CancellationPending == true)
                            {
                                // Leaves only this database; the outer check then returns false,
                                // or, if this was the last database, CreateFile sees the flag.
                                break;
                            }

                            // Erased objects are not opened, but objects on locked layers are.
                            Entity ent = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;

                            if (ent != null)
                            {
                                if (_bVisible == true && ent.Visible == false)
                                    continue;

                                // Drops the class prefix for display, so "AcPpDb3dPipe" becomes
                                // "[Pipe]".
                                _name = "[" + id.ObjectClass.Name.Replace("AcPpDb3d", "") + "]";
                                // When AddedAcadEntity returns false, the entity is added as a
                                // plant entity instead, which marks the file as PLNT and records
                                // the source drawing name.
                                if (_ExportFile.AddedAcadEntity(ent, plant) == false)
                                {
                                    try
                                    {
                                        _ExportFile.FileType = "PLNT";
                                        plant.Drawing = Path.GetFileNameWithoutExtension(dbid.db.Filename);
                                        _ExportFile.AddEntityPlant(ent, plant, stringCollection);
                                    }
                                    catch
                                    {
                                    }
                                }
                                // Progress advances for every opened entity, whether or not it was
                                // added.
                                this.worker.ReportProgress(j);
                                count++;
                                j++;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            return true;
        }

        public bool ProgressAllObjectIds()
        {                                      
            // The file is written only if processing did not stop early because of a cancel.
            if (ProcessPlantEntities() == true)
            {
                CreateFile();
                return true;
            }
            return false;
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            serror = "";
            // Mode 0 exports to a file; mode 1 only gathers entity IDs into _allIds.
            if (mode == 0)
                ProgressAllObjectIds();
            else
                GeneralUtils.SetAllPlantEntities(ref _allIds, this.acCurDb, _bPId, _PlantFilterList);
        }

    }
}
