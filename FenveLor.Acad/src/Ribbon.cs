/*
 * Builds the PLANTo3 tab on the AutoCAD ribbon and turns each button press into text sent to the
 * AutoCAD command line. CreateLINKo7PLANTRibbonTab first looks for an existing tab. If none is
 * found, it creates five panels in a fixed order, and private Add* helpers fill each panel by
 * appending buttons to a panel source held in a field. Every button keeps its command string in
 * CommandParameter and uses a ButtonCmdHandler. The handler's Execute reads the names of the
 * active commands, puts one control character per name in front of the button's command and sends
 * the result to the active document. Each panel source field must be assigned before its helper
 * runs.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Windows;
using FenveLor.HelperClasses;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenveLor
{
    /// <summary>
    /// Holds the panels and panel sources while the tab is built, so the Add* helpers can reach the
    /// right source without taking parameters.
    /// </summary>
    public class Ribbon
    {
        private RibbonPanel _GridPanel;
        private RibbonControl _ribbonControl;
        /// <summary>
        /// The panel source fields are the targets the Add* helpers write to. Each stays null until
        /// CreateLINKo7PLANTRibbonTab assigns it, so calling a helper earlier throws a
        /// NullReferenceException.
        /// </summary>
        private RibbonPanelSource _srcPanelGrid;
        private RibbonPanelSource _srcPanelLevel;
        private RibbonPanel _LevelPanel;
        /// <summary>
        /// Static, so every Ribbon instance shares the tab last created by
        /// CreateLINKo7PLANTRibbonTab.
        /// </summary>
        private static RibbonTab _Linko7Tab;
        private RibbonPanel _ConnectionPanel;
        private RibbonPanel _LevelModeling;
        private RibbonPanelSource _srcPanelConnect;
        private RibbonPanelSource _srcPanelModeling;

        /// <summary>
        /// Appends the Export PLNT and Export PID buttons to the Modeling source. They land after
        /// the buttons from AddPlant3dButton because that helper is called first.
        /// </summary>
        private void AddExportButton()
        {
            RibbonButton exportPLNTButton = new RibbonButton();
            exportPLNTButton.Orientation = Orientation.Vertical;
            exportPLNTButton.Text = LINKo7PLANTGV.Translate("Export PLNT");
            exportPLNTButton.ToolTip = LINKo7PLANTGV.Translate("Export PLANT objects to a file with a Planto3 format");
            exportPLNTButton.Size = RibbonItemSize.Large;
            exportPLNTButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.exportplnt.png");
            exportPLNTButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.exportplnt.png");
            exportPLNTButton.ShowText = true;
            // "._" asks AutoCAD for the built-in, English command name. The trailing space acts as
            // Enter and submits the command once ButtonCmdHandler sends the text.
            exportPLNTButton.CommandParameter = "._Plo3Export ";
            // Each button gets its own handler instance. The handler keeps no state, so all
            // instances behave the same.
            exportPLNTButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(exportPLNTButton);

            RibbonButton exportPIDButton = new RibbonButton();
            exportPIDButton.Orientation = Orientation.Vertical;
            exportPIDButton.Text = LINKo7PLANTGV.Translate("Export PID");
            exportPIDButton.ToolTip = LINKo7PLANTGV.Translate("Export PID objects to a file with a Planto3 format");
            exportPIDButton.Size = RibbonItemSize.Large;
            exportPIDButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.exportpid.png");
            exportPIDButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.exportpid.png");
            exportPIDButton.ShowText = true;
            exportPIDButton.CommandParameter = "._Plo3PIDExport ";
            exportPIDButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(exportPIDButton);
        }

        /// <summary>
        /// Adds the PLANTo3 tab to the given ribbon, or only makes it visible again if a tab with
        /// that automation name already exists. Panels appear left to right in the order they are
        /// added: Units, Grid, Level, Modeling, Help.
        /// </summary>
        public void CreateLINKo7PLANTRibbonTab(RibbonControl ribbonControl)
        {
            try
            {

                // The auto-tag setting is loaded from the registry before any button is built.
                GeneralUtils.SetAutoTagFromRegistry();

                //get language from the registry

                string vLang = "";

                GeneralUtils.ReadLangRegistry_Language("Language", "Key", ref vLang);


                _ribbonControl = ribbonControl;
                // The new tab object is created before the duplicate check. On the early-return
                // path it is never added to the ribbon, yet the static field still points to it.
                _Linko7Tab = new RibbonTab();
                _Linko7Tab.Title = "PLANTo3";
                _Linko7Tab.Name = "PLANTo3Tab";
                _Linko7Tab.Id = "PLANTo3Tab";
                bool bFound = false;
                foreach (RibbonTab tab in _ribbonControl.Tabs)
                {
                    // The match is case-insensitive under the current culture, so a tab named
                    // "planto3" also counts as found and is made visible.
                    if (tab.AutomationName.Equals("PLANTo3", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bFound = true;
                        tab.IsVisible = true;
                        break;
                    }
                }

                if (bFound)
                {
                    // Returning here stops a second PLANTo3 tab from being added when this method
                    // runs again. LINKo7RibbonIsLoaded is not set on this path.
                    return;
                }

                _ribbonControl.Tabs.Add(_Linko7Tab);

                // The connection panel source gets no Title or Name, unlike the other panels. It
                // holds only the Units button.
                _ConnectionPanel = new RibbonPanel();
                _srcPanelConnect = new RibbonPanelSource();
                AddUnitsButton();
                // The source is attached after its items are added. The panel reads the items
                // through the source, so the order of these two steps does not matter for what is
                // displayed.
                _ConnectionPanel.Source = _srcPanelConnect;
                _Linko7Tab.Panels.Add(_ConnectionPanel);


                _GridPanel = new RibbonPanel();
                _srcPanelGrid = new RibbonPanelSource();
                _srcPanelGrid.Title = LINKo7PLANTGV.Translate("Grid");
                _srcPanelGrid.Name = "GridPanel";
                // Property Line comes before Column Grid in the Grid panel because buttons appear
                // in the order they are appended.
                AddBoundaryButton();   //Property Line
                AddGridButton();       //Column Grid
                _GridPanel.Source = _srcPanelGrid;
                _Linko7Tab.Panels.Add(_GridPanel);
                

                _LevelPanel = new RibbonPanel();
                _srcPanelLevel = new RibbonPanelSource();
                _srcPanelLevel.Title = LINKo7PLANTGV.Translate("Level");
                _srcPanelLevel.Name = "LevelPanel";
                AddCreateLevelButton();
                AddViewLevelButton();
                _LevelPanel.Source = _srcPanelLevel;
                _Linko7Tab.Panels.Add(_LevelPanel);

                _LevelModeling = new RibbonPanel();
                _srcPanelModeling = new RibbonPanelSource();
                _srcPanelModeling.Title = LINKo7PLANTGV.Translate("Modeling");
                _srcPanelModeling.Name = "ModelingPanel";
                // AddPlant3dButton must run before AddExportButton. Together they give the
                // Modeling panel its order: Settings, Member, Piping, Tag/Weld, Modify, BOM,
                // Export PLNT, Export PID.
                AddPlant3dButton();
                AddExportButton();
                _LevelModeling.Source = _srcPanelModeling;
                _Linko7Tab.Panels.Add(_LevelModeling);


                #region HELP PANEL

                // The Help panel is built with locals, so no field keeps a reference to it or to
                // its source.
                RibbonPanel _AboutPanel = new RibbonPanel();
                RibbonPanelSource _srcPanelAbout = new RibbonPanelSource();

                RibbonButton _Language = new RibbonButton();
                _Language.Orientation = Orientation.Vertical;
                _Language.Text = LINKo7PLANTGV.Translate("Language");
                _Language.ToolTip = LINKo7PLANTGV.Translate("Change to local Language");
                _Language.Size = RibbonItemSize.Large;
                _Language.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.language.png");
                _Language.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.language.png");
                _Language.ShowText = true;
                _Language.CommandParameter = "._PLo3Language ";
                _Language.CommandHandler = new ButtonCmdHandler();
                _srcPanelAbout.Items.Add(_Language);

                _srcPanelAbout.Title = LINKo7PLANTGV.Translate("Help");
                _srcPanelAbout.Name = "Help";

                RibbonButton BtnHelpAbout = new RibbonButton();
                BtnHelpAbout.Orientation = Orientation.Vertical;
                BtnHelpAbout.Text = LINKo7PLANTGV.Translate("Help");
                BtnHelpAbout.ToolTip = LINKo7PLANTGV.Translate("Read tutorial articles");
                BtnHelpAbout.Size = RibbonItemSize.Large;
                BtnHelpAbout.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.Help.png");
                BtnHelpAbout.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.Help.png");
                BtnHelpAbout.ShowText = true;
                BtnHelpAbout.CommandParameter = "._Plo3Help ";
                BtnHelpAbout.CommandHandler = new ButtonCmdHandler();
                _srcPanelAbout.Items.Add(BtnHelpAbout);


                // The label combines the product name, the current version and an "-A" suffix when
                // isquazi is true. For example, a version of "2.1" gives "PLANTo3 2.1-A".
                LINKo7PLANTGV.textbox.Text = "PLANTo3 " + LINKo7PLANTGV.CurrentVersion + (LINKo7PLANTGV.isquazi ? "-A" : "");

                // The text box is the single shared instance from LINKo7PLANTGV. Other code can
                // change the label text through that same object.
                _srcPanelAbout.Items.Add(LINKo7PLANTGV.textbox);


                _AboutPanel.Source = _srcPanelAbout;
                _Linko7Tab.Panels.Add(_AboutPanel);

                #endregion
                // Set only after every panel has been added. An exception at any earlier step
                // leaves the flag unchanged.
                LINKo7PLANTGV.LINKo7RibbonIsLoaded = true;

            }
            catch (System.Exception ex)
            {
                // Any failure is reported with the "Error 130" prefix. Panels added before the
                // failure stay on the tab.
                GeneralUtils.DisplayMessage("Error 130: " + ex.Message);
            }

        }

        /// <summary>
        /// Adds the Property Line button to the Grid source. It must be called after _srcPanelGrid
        /// is assigned.
        /// </summary>
        private void AddBoundaryButton()
        {
            RibbonButton _BoundaryButton = new RibbonButton();
            _BoundaryButton.Orientation = Orientation.Vertical;
            _BoundaryButton.Text = LINKo7PLANTGV.Translate("Property Line");
            _BoundaryButton.ToolTip = LINKo7PLANTGV.Translate("Create property line");
            _BoundaryButton.Size = RibbonItemSize.Large;
            _BoundaryButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.propertyline.png");
            _BoundaryButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.propertyline.png");
            _BoundaryButton.ShowText = true;
            _BoundaryButton.CommandParameter = "._Plo3PropertyLine ";
            _BoundaryButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelGrid.Items.Add(_BoundaryButton);


           
        }

        /// <summary>
        /// Adds the level-creation button to the Level source, ahead of the View button.
        /// </summary>
        private void AddCreateLevelButton()
        {
            RibbonButton _CreateLevelButton = new RibbonButton();
            _CreateLevelButton.Orientation = Orientation.Vertical;
            _CreateLevelButton.Text = LINKo7PLANTGV.Translate("Create");
            _CreateLevelButton.ToolTip = LINKo7PLANTGV.Translate("Create levels similar to those in REVIT");
            _CreateLevelButton.Size = RibbonItemSize.Large;
            _CreateLevelButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.Levels.png");
            _CreateLevelButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.Levels.png");
            _CreateLevelButton.ShowText = true;
            _CreateLevelButton.CommandParameter = "._Plo3CreateLevel ";
            _CreateLevelButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelLevel.Items.Add(_CreateLevelButton);


        }
        /// <summary>
        /// Adds the visibility button to the Level source. It depends on _srcPanelLevel being
        /// assigned first.
        /// </summary>
        private void AddViewLevelButton()
        {
            RibbonButton _ViewLevelButton = new RibbonButton();
            _ViewLevelButton.Orientation = Orientation.Vertical;
            _ViewLevelButton.Text = LINKo7PLANTGV.Translate("View");
            _ViewLevelButton.ToolTip = LINKo7PLANTGV.Translate("Manage visibility of PLANTo3 objects");
            _ViewLevelButton.Size = RibbonItemSize.Large;
            _ViewLevelButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.view.png");
            _ViewLevelButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.view.png");
            _ViewLevelButton.ShowText = true;
            _ViewLevelButton.CommandParameter = "._Plo3ViewLevel ";
            _ViewLevelButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelLevel.Items.Add(_ViewLevelButton);
        }
        /// <summary>
        /// Adds the Units button, the only item in the connection panel. It must run after
        /// _srcPanelConnect is created.
        /// </summary>
        private void AddUnitsButton()
        {
            RibbonButton _UnitsButton = new RibbonButton();
            _UnitsButton.Orientation = Orientation.Vertical;
            _UnitsButton.Text = LINKo7PLANTGV.Translate("Units");
            _UnitsButton.ToolTip = LINKo7PLANTGV.Translate("Setup drawing linear units");
            _UnitsButton.Size = RibbonItemSize.Large;
            _UnitsButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.units.png");
            _UnitsButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.units.png");
            _UnitsButton.ShowText = true;
            _UnitsButton.CommandParameter = "._Plo3Units ";
            _UnitsButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelConnect.Items.Add(_UnitsButton);

        }
        
        /// <summary>
        /// Adds the Column Grid button after Property Line in the Grid source.
        /// </summary>
        private void AddGridButton()
        {
            RibbonButton _GridButton = new RibbonButton();
            _GridButton.Orientation = Orientation.Vertical;
            _GridButton.Text = LINKo7PLANTGV.Translate("Column Grid");
            _GridButton.ToolTip = LINKo7PLANTGV.Translate("Create column grids");
            _GridButton.Size = RibbonItemSize.Large;
            _GridButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.Grids.png");
            _GridButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.Grids.png");
            _GridButton.ShowText = true;
            _GridButton.CommandParameter = "._Plo3CreateGrid ";
            _GridButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelGrid.Items.Add(_GridButton);

        }

        /// <summary>
        /// Appends six buttons to the Modeling source in order: Settings, Member, Piping, Tag/Weld,
        /// Modify, BOM.
        /// </summary>
        private void AddPlant3dButton()
        {
            RibbonButton _SettingsButton = new RibbonButton();
            _SettingsButton.Orientation = Orientation.Vertical;
            _SettingsButton.Text = LINKo7PLANTGV.Translate("Settings");
            _SettingsButton.ToolTip = LINKo7PLANTGV.Translate("Specify member properties");
            _SettingsButton.Size = RibbonItemSize.Large;
            _SettingsButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.settings.png");
            _SettingsButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.settings.png");
            _SettingsButton.ShowText = true;
            _SettingsButton.CommandParameter = "._Plo3Setting ";
            _SettingsButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(_SettingsButton);

            RibbonButton _MemberButton = new RibbonButton();
            _MemberButton.Orientation = Orientation.Vertical;
            _MemberButton.Text = LINKo7PLANTGV.Translate("Member");
            _MemberButton.ToolTip = LINKo7PLANTGV.Translate("Create structural member from stick frame elements");
            _MemberButton.Size = RibbonItemSize.Large;
            _MemberButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.frameview.png");
            _MemberButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.frameview.png");
            _MemberButton.ShowText = true;
            _MemberButton.CommandParameter = "._Plo3CreateMember ";
            _MemberButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(_MemberButton);

            RibbonButton _PipingButton = new RibbonButton();
            _PipingButton.Orientation = Orientation.Vertical;
            _PipingButton.Text = LINKo7PLANTGV.Translate("Piping");
            _PipingButton.ToolTip = LINKo7PLANTGV.Translate("Route pipes from stick frame elements");
            _PipingButton.Size = RibbonItemSize.Large;
            _PipingButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.piping.png");
            _PipingButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.piping.png");
            _PipingButton.ShowText = true;
            _PipingButton.CommandParameter = "._Plo3CreatePipe ";
            _PipingButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(_PipingButton);

            RibbonButton _Autotag = new RibbonButton();
            _Autotag.Orientation = Orientation.Vertical;
            _PipingButton.Text = LINKo7PLANTGV.Translate("Piping");
            // This label is a fixed string and, unlike the others, is not passed through
            // Translate, so it stays the same in every language.
            _Autotag.Text = "Tag/Weld";
            _Autotag.ToolTip = LINKo7PLANTGV.Translate("Manage Auto Tag for components");
            _Autotag.Size = RibbonItemSize.Large;
            _Autotag.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.tag.png");
            _Autotag.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.tag.png");
            _Autotag.ShowText = true;
            _Autotag.CommandParameter = "._PLo3AutoCompTag ";
            _Autotag.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(_Autotag);


            RibbonButton _ModifyButton = new RibbonButton();
            _ModifyButton.Orientation = Orientation.Vertical;
            _ModifyButton.Text = LINKo7PLANTGV.Translate("Modify");
            _ModifyButton.ToolTip = LINKo7PLANTGV.Translate("Load Modify Palette");
            _ModifyButton.Size = RibbonItemSize.Large;
            _ModifyButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.modify.png");
            _ModifyButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.modify.png");
            _ModifyButton.ShowText = true;
            _ModifyButton.CommandParameter = "._Plo3Modify ";
            _ModifyButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(_ModifyButton);

            RibbonButton _BomButton = new RibbonButton();
            _BomButton.Orientation = Orientation.Vertical;
            _BomButton.Text = LINKo7PLANTGV.Translate("BOM");
            _BomButton.ToolTip = LINKo7PLANTGV.Translate("Bill of Materials Report");
            _BomButton.Size = RibbonItemSize.Large;
            _BomButton.Image = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.bom.png");
            _BomButton.LargeImage = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.bom.png");
            _BomButton.ShowText = true;
            _BomButton.CommandParameter = "._Plo3BOMReport ";
            _BomButton.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(_BomButton);
        }
    }

    /// <summary>
    /// The shared command handler for every ribbon button. It needs no state, because the command
    /// text travels with the pressed button.
    /// </summary>
    public class ButtonCmdHandler : ICommand
    {
        /// <summary>
        /// Always returns true, so the ribbon shows every button as enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter is expected to be the pressed RibbonButton. Any other object makes this
        /// method do nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter is RibbonButton)
            {
                string vCMDsToESCAPE = "";
                // CMDNAMES is the AutoCAD system variable listing the names of the commands
                // currently active, or an empty string when none are.
                string vCmdNAMES = (string)Application.GetSystemVariable("CMDNAMES");
                // When no command is active, nothing is added in front of the button's command
                // string.
                if (vCmdNAMES.Length > 0)
                {
                    // The list is split on its separator character, and one character of code 3 is
                    // added per resulting piece. For example, two active names yield two pieces
                    // and so two prefix characters, while one name without a separator yields one.
                    string[] vcmdNAMESlist = vCmdNAMES.Split(Convert.ToChar(39));
                    int iTotalcmdNAMES = vcmdNAMESlist.Length;
                    for (int i = 0; i < iTotalcmdNAMES; i++)
                    {
                        vCMDsToESCAPE += Convert.ToChar(3);
                    }
                }
                RibbonButton buttonPressed = parameter as RibbonButton;
                // The prefix and the button's command string are sent together to the active
                // document. The first flag activates that document, the second leaves inactive
                // documents alone, and the third keeps the command from being echoed. A null
                // CommandParameter sends only the prefix characters.
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute(vCMDsToESCAPE + buttonPressed.CommandParameter?.ToString(), true, false, false);
            }

        }
    }
}
