/*
 * Shows a dialog in which the user ticks drawings in a folder tree and hands the choice back to
 * the caller. On load the tree is rooted at the folder of the current project's data links file.
 * The browse button can re-root it at another folder and remembers that folder in the registry.
 * Checking or unchecking a node pushes the same state down to all its descendants. OK gathers
 * every selected DWG node into the parallel lists and sets OK only when at least one was chosen.
 */
using Autodesk.ProcessPower.ProjectManager;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;


namespace FenveLor.Views
{
    public partial class FoldersView : Window
    {
        /// <summary>
        /// Parallel to _ProjectFilesPath1: entry n of each describes the same drawing.
        /// </summary>
        public List<string> _ProjectFiles1 = new List<string>();
        public List<string> _ProjectFilesPath1 = new List<string>();

        /// <summary>
        /// Read by the caller after the dialog closes; true only after OK with at least one file,
        /// and false when Cancel is pressed.
        /// </summary>
        public bool OK { get; set; }
        string _sRoot = "";
        ObservableCollection<TVDWGNode> TVItems = new ObservableCollection<TVDWGNode>();

        /// <summary>
        /// Folders are descended whatever their own check state, but a DWG counts only when it is
        /// itself selected. For example, an unchecked folder still contributes its checked
        /// drawings.
        /// </summary>
        private void AddToDwgs(ObservableCollection<TVDWGNode> Nodes)
        {
            foreach (TVDWGNode node in Nodes)
            {
                if (node.bIsDWG)
                {
                    if (node.IsSelected)
                    {
                        _ProjectFiles1.Add(node.Name);
                        _ProjectFilesPath1.Add(node.FullPath);
                    }
                }
                else
                {
                    if (node.Nodes.Count > 0)
                    {
                        AddToDwgs(node.Nodes);
                    }
                }
            }
        }

        public FoldersView()
        {
            InitializeComponent();

            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");

            OKButton.Content = LINKo7PLANTGV.Translate("OK");
            Cancel.Content = LINKo7PLANTGV.Translate("Cancel");
        }

        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Cleared because the dialog stays open after the empty-selection message, and OK can
            // be pressed again.
            _ProjectFiles1.Clear();            
            _ProjectFilesPath1.Clear();

            // Same pass as AddToDwgs for the top level, which then handles deeper levels.
            foreach (TVDWGNode node in TVItems)
            {
                if (node.bIsDWG)
                {
                    if (node.IsSelected)
                    {
                        _ProjectFiles1.Add(node.Name);
                        _ProjectFilesPath1.Add(node.FullPath);
                    }
                }
                else
                {
                    if (node.Nodes.Count > 0)
                    {
                        AddToDwgs(node.Nodes);
                    }
                }
            }
            if (_ProjectFilesPath1.Count == 0)
            {
                GeneralUtils.DisplayMessage("No files have been checked");
                return;
            }
            OK = true;
            this.Close();
        }

        private void ListFolders()
        {
            try
            {
                // Reset first so a missing root leaves an empty tree instead of the previous one.
                TVItems = new ObservableCollection<TVDWGNode>();
                tvParameters.ItemsSource = null;

                if (!Directory.Exists(_sRoot))
                {
                    return;
                }
                
                // ListDirectory fills TVItems through the ref parameter; DWGPath is updated only
                // if this succeeds.
                GeneralUtils.ListDirectory(_sRoot, ref TVItems);
                tvParameters.ItemsSource = TVItems;
                DWGPath.Text = _sRoot;
            }
            catch (System.Exception Ex)
            {
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetProjectFile();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            //A Folder has been unchecked so uncheck every contained item
            if (!(e.Source is CheckBox)) return;

            // The checkbox's DataContext is its tree node; events from anything else are ignored.
            TVDWGNode node = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (node == null) return;
            // Every nested node is cleared directly, since children whose checkboxes are not yet
            // created raise no Unchecked event of their own.
            if (node.Nodes.Count > 0)
            {
                foreach (TVDWGNode childnode in node.Nodes)
                {
                    childnode.IsSelected = false;
                    SelectAllNested(childnode.Nodes, false);
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //A Folder has been checked and all its components must be checked
            if (!(e.Source is CheckBox)) return;

            TVDWGNode node = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (node == null) return;
            // Every nested node is set directly, since children whose checkboxes are not yet
            // created raise no Checked event of their own.
            if (node.Nodes.Count > 0)
            {
                foreach (TVDWGNode childnode in node.Nodes)
                {
                    childnode.IsSelected = true;
                    SelectAllNested(childnode.Nodes);
                }
            }

        }

        /// <summary>
        /// Depth-first; relies on every node's Nodes collection being non-null, as the checkbox
        /// handlers also do.
        /// </summary>
        private void SelectAllNested(ObservableCollection<TVDWGNode> Nodes, bool bSelect = true)
        {
            foreach (TVDWGNode childnode in Nodes)
            {
                childnode.IsSelected = bSelect;
                SelectAllNested(childnode.Nodes, bSelect);
            }
        }
        private void DWGbrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sPath = "";
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                // Preselects the last chosen folder only when the registry read succeeds.
                if (GeneralUtils.ReadFromRegistry("Settings", "PLNTDWGPathBOM", ref sPath))
                {
                    fbd.SelectedPath = sPath;
                }

                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // _sRoot must be set before ListFolders, which reads it.
                    _sRoot = DWGPath.Text = fbd.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings", "PLNTDWGPathBOM", fbd.SelectedPath);
                    ListFolders();
                }
            }
            catch
            {
            }
        }

        private void SetProjectFile()
        {
            //Get currently Opened Project File
            Project prj = PnPProjectUtils.GetProjectPartForCurrentDocument();
            if (prj != null)
            {
                try
                {
                    // The project root is the directory holding the data links file; with no
                    // project the tree stays empty until the user browses.
                    string sProj = System.IO.Path.GetDirectoryName(prj.DataLinksManager.Name);
                    _sRoot = sProj;
                    ListFolders();
                }
                catch { }
            }
        }

    }
}
