/*
 * Runs a progress window that exports the entities of each open plant database to .l7sf XML files
 * on a BackgroundWorker. The constructor lists the drawings and sizes the progress bar from an
 * object-count estimate, and the worker is wired and started only once the window has rendered.
 * The worker walks each database's export entities inside a transaction and feeds them into an
 * ExportFile. CreateFile then serializes that export either once per database or once at the end
 * into a combined file. Fields such as _name, PnPClassName and j are written by the worker and
 * read by the progress and completion handlers on the UI thread. Cancel sets CancellationPending,
 * which the worker polls between databases, between entities and before writing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;
using System.Diagnostics;
using FenveLor.HelperClasses;
using System.Xml.Serialization;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Parts;
using System.Windows.Media;
using Autodesk.ProcessPower.ProjectManager;
using Database = Autodesk.AutoCAD.DatabaseServices.Database;
using System.Collections.Specialized;
using FenveLor.Models;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dUI;

namespace FenveLor.Views
{
    public partial class FileProcessorView : Window
    {
        private BackgroundWorker worker;
        /// <summary>
        /// Estimated total used as the progress bar maximum and in the label; it is only an
        /// approximation, so the count j can run past it.
        /// </summary>
        int _iCount = 0;
        List<ResultData> _ResultDataCol = new List<ResultData>();
        Stopwatch watch;
        List<DrawingPath> DrawingList;
        bool _bSccuess = false;
        bool _bWriteFailed = false;
        bool CancellationPending = false;
        string _name = "";
        string PnPClassName = "";
        bool _bDone = false;
        bool bAllDone = false;
        /// <summary>
        /// Running count of handled entities across all databases, never reset during a run; it is
        /// the value reported as progress and shown in the final message.
        /// </summary>
        int j = 0;
        string _FilePath = "";
        /// <summary>
        /// Export being filled: replaced per database, or once per run when files are combined.
        /// </summary>
        ExportFile _ExportFile;
        public FileProcessorView()
        {
            InitializeComponent();

            this.DataContext = _ResultDataCol;
            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            DrawingBox.ItemsSource = null;
            DrawingList = new List<DrawingPath>();

            foreach(ExportFileData PLANTFileItem in LINKo7PLANTGV.FileExportDataCol)
            {
                string name = Path.GetFileNameWithoutExtension(PLANTFileItem.FullPath);
                DrawingPath tmp = new DrawingPath();
                tmp.Path = PLANTFileItem.FullPath;
                tmp.Name = name;

                DrawingList.Add(tmp);
            }
            DrawingBox.ItemsSource = DrawingList;

            // Started here, so the reported duration includes the time before the window renders.
            watch = System.Diagnostics.Stopwatch.StartNew();
            foreach (DatabaseIds databaseId in LINKo7PLANTGV._databaseIds)
            {
                if (databaseId.db != null)
                {
                    // Integer division happens per database, e.g. 300 and 91 objects give 100 + 30
                    // = 130.
                    _iCount += databaseId.db.ApproxNumObjects / 3;
                }
            }
            _ExportFile = new ExportFile();
            ProgressBar.Maximum = _iCount;
            worker = new BackgroundWorker();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The combined file is written only when processing was not cancelled; per-database
            // files are written inside ProcessPlantEntities.
            if (ProcessPlantEntities() && LINKo7PLANTGV.m_bCombineFiles)
            {
                CreateFile();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            
            // Starting after rendering lets the window show first; progress and completion
            // handlers run on the UI thread, while DoWork runs on a pool thread.
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            worker.RunWorkerAsync();
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // WPF clamps a value above Maximum, so the bar stays full once j passes the estimate.
            ProgressBar.Value = e.ProgressPercentage;
            TextLabel.Text = "Processing...  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString() + " Aprox. [ " + _name + " ]";
            // One entry per report, using whatever class the worker stored last.
            ResultsBox.Items.Add(PnPClassName);
        }

        private bool IsValidID(ObjectId id)
        {
            // An erased or null id is rejected here only when it is not well-behaved; otherwise it
            // still has to pass the valid-and-resident test below.
            if ((id.IsErased == true || id.IsEffectivelyErased == true || id.IsNull == true)
                && (id.IsWellBehaved == false)
                )
            {
                return false;
            }
            if (id.IsValid && id.IsResident == true)
            {
                return true;
            }
            return false;
        }
        private bool ProcessPlantEntities()
        {
            // In combined mode a single export and one output path, named after the configuration
            // file plus "_Combined.l7sf", cover every database.
            if (LINKo7PLANTGV.m_bCombineFiles)
            {
                 _ExportFile = new ExportFile();
                string name = Path.GetFileNameWithoutExtension(LINKo7PLANTGV.ConfigFileName);      
                _FilePath = Path.Combine(LINKo7PLANTGV.IFCFolderLocation, name + "_Combined.l7sf");
            }
            UISettings u = new UISettings();

            StringCollection SpecCol = u.AllSpecs();

            foreach (DatabaseIds databaseId in LINKo7PLANTGV._databaseIds)
            {
                if (CancellationPending)
                {
                    // Returning false tells DoWork to skip the combined write.
                    return false;
                }
                if (databaseId.db == null)
                {
                    continue;
                }
                if (LINKo7PLANTGV.m_bCombineFiles == false)
                {
                    // Per-file mode starts each database with an empty export.
                    _ExportFile = new ExportFile();
                }
                string filename = databaseId.db.Filename;
                _name = Path.GetFileNameWithoutExtension(filename);


                int i = 0;

                using (Transaction tx = databaseId.db.TransactionManager.StartTransaction())
                {
                    // The export file receives this database's transaction before any entity is
                    // added.
                    _ExportFile.SetTransaction(tx);

                    foreach (ExportEntity eeE in databaseId._AllExportEnts)
                    {
                        try
                        {
                            ExportEntity ee = eeE;
                            i++;                            
                            ObjectId id = ee.ID;
                            
                            if (IsValidID(id) == false)
                            {                                
                                continue;
                            }
                            if (CancellationPending)
                            {
                                // Ends only this database's entity loop; CreateFile below then
                                // returns early, and the next database iteration returns false.
                                break;
                            }                            
                            // Erased objects are not opened, and objects on locked layers are
                            // opened anyway.
                            Entity entity = tx.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                            if (entity == null)
                            {
                                continue;
                            }                            
                            //Get the Class Info.
                            _name = "[" + id.ObjectClass.Name.Replace("AcPpDb3d", "") + "]";
                            // The _name above strips the class prefix, so a class named AcPpDb3d
                            // followed by X shows as [X] in the label.
                            PnPClassName = ee.PnPClass;
                            
                            // Entities the AutoCAD path does not take are added as plant entities,
                            // which also marks the file type.
                            if (_ExportFile.AddedAcadEntity(entity, ee) == false)
                            {
                                _ExportFile.FileType = "PLNT";
                                _ExportFile.AddEntityPlant(entity, ee, SpecCol);
                            }
                            // Progress is reported before incrementing, so the first report is 0.
                            worker.ReportProgress(j);
                            j++;
                        }
                        catch (Exception Ex)
                        {
                        }
                    }
                    if (LINKo7PLANTGV.m_bCombineFiles == false)
                    {
                        // _name was overwritten with class names in the loop, so it is reset to
                        // the drawing name to build this database's output path.
                        _name = Path.GetFileNameWithoutExtension(filename);
                        _FilePath = Path.Combine(LINKo7PLANTGV.IFCFolderLocation, _name + ".l7sf");

                        CreateFile();
                    }
                }
            }
            return true;
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            watch.Stop();
            long elapsedMs = watch.ElapsedMilliseconds;
            CancelButton.Content = "Close";
            CancelButton.Foreground = Brushes.Black;
            ProgressBar.Value = 0;            
            _bDone = true;
            // Whole seconds only, e.g. 2500 ms shows as 2.
            TextLabel.Text = "Done Processing " + j.ToString() + " components in " + (elapsedMs / 1000).ToString() + " seconds";
            TextLabel.Foreground = Brushes.Green;
            // An exception that escaped DoWork, or a failed write, replaces the success text.
            // Exceptions inside the entity loop are caught there and never reach this point.
            if (e.Error != null)
            {
                TextLabel.Text = "Processing failed: " + e.Error.Message;
                TextLabel.Foreground = Brushes.Red;
            }
            else if (_bWriteFailed)
            {
                TextLabel.Text = "Processed " + j.ToString() + " components, but an output file could not be written";
                TextLabel.Foreground = Brushes.Red;
            }
            if (bAllDone)
            {
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancellationPending = true;
            // During the run a click only requests cancellation; after completion the same button
            // closes the window.
            if (_bDone)
            {
                Close();
            }
        }

        private void CreateFile()
        {
            if (CancellationPending)
            {
                _bSccuess = false;
                return;
            }
            // An export with no entities produces no file and sets no failure flag.
            if (_ExportFile._AllExportEntity.Count > 0)
            {
                try
                {
                    _ExportFile.Tesselate = "";
                    if (LINKo7PLANTGV._bTesselateOnly)
                    {
                        _ExportFile.Tesselate = "WITH_TESSELATE";
                    }
                    _ExportFile.ProtoclID = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.ProtoclID;
                    _ExportFile.AcadFile = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.AcadFile;

                    _ExportFile.IncludeColor = "No";
                    if (LINKo7PLANTGV.bIncludeColor)
                    {
                        _ExportFile.IncludeColor = "Yes";
                    }
                    _ExportFile._time = DateTime.Now.ToString();

                    XmlSerializer writer = new XmlSerializer(_ExportFile.GetType());
                    // StreamWriter on an existing path overwrites that file.
                    StreamWriter file = new StreamWriter(_FilePath);
                    writer.Serialize(file, _ExportFile);
                    file.Close();
                    _bSccuess = true;
                }
                catch (System.Exception Ex)
                {
                    _bSccuess = false;
                    // Read by the completion handler to report that output was lost.
                    _bWriteFailed = true;
                }
            }
        }


    }


}
