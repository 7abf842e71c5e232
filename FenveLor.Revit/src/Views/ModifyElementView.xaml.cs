/*
 * Lets the user enter one new value for the Revit elements held in the shared _savedState, and
 * hands the change to an external event instead of editing the model from the window. The
 * constructor fixes the modify mode, and Window_Loaded lists the selected elements and sets up the
 * label and controls for that mode. Selecting an element reads its current length, height or
 * rotation into the edit box through the parameter helpers. OK writes the entry into the matching
 * _savedState field, stores the justification index and raises an UpdateElement request for the
 * handler to carry out.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using FenveLor.Events;
using FenveLor.HelperClasses;
using FenveLor.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
namespace FenveLor.Views
{
    public partial class ModifyElementView : Window
    {
        /// <summary>
        /// Read once in the constructor, so a later mode change in _savedState does not reach an
        /// open window. Every mode branch in this class tests this copy.
        /// </summary>
        ElementModifyMode _mode;

        /// <summary>
        /// Supplied by the caller. MakeRequest stores the request in m_Handler and then raises
        /// m_ExEvent, so the model change runs when Revit runs the event, not inside this window's
        /// handlers.
        /// </summary>
        private ExternalEvent m_ExEvent;
        private RequestHandler m_Handler;
        public bool OK;

        /// <summary>
        /// Set in Window_Loaded to the category of the first selected element. It stays OST_Columns
        /// when the selection is empty.
        /// </summary>
        private BuiltInCategory cat = BuiltInCategory.OST_Columns;
        public ModifyElementView(ExternalEvent exEvent, RequestHandler handler)
        {
            InitializeComponent();

            this.Icon = FenveLor.HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3 " + FenveLor.HelperClasses.LINKo7GV.AppType + "] Modify Element Property";

            m_ExEvent = exEvent;
            m_Handler = handler;

            _mode = FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState._ElementModifyMode;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
            ElementListBox.Items.Clear();
            int n = 0;
            // Rows are added in the same order as m_SelectedObjects, so a list index is also an
            // index into that collection in ElementListBox_SelectionChanged.
            foreach (Element element in FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
            {
                ElementListBox.Items.Add(element.Name);
                if (n == 0)
                    cat = (BuiltInCategory)element.Category.Id.Value;
                n++;
            }

            // Selecting row 0 raises ElementListBox_SelectionChanged, which fills NewValueEdit
            // with that element's current value. A negative index makes that handler return at
            // once.
            ElementListBox.SelectedIndex = 0;
            JustificationCombo.IsEnabled = false;
            ModifyLabel.Text = "New Value";
            if (_mode == ElementModifyMode.Angle)
            { // Modifying the Rotation Angle
                this.ModifyLabel.Text = "New Angle Value";
            }
            else if (_mode == ElementModifyMode.Height)
            { // Modifying the Height
                this.ModifyLabel.Text = "New Height Value";
            }
            else if (_mode == ElementModifyMode.Length)
            { // Modifying the length/distance
                this.ModifyLabel.Text = "New Length Value";
            }
            else if (_mode == ElementModifyMode.XOffset)
            { // Modifying the X offset
                this.ModifyLabel.Text = "New X-Offset Value";
            }
            else if (_mode == ElementModifyMode.YOffset)
            { // Modifying the Y offset
                this.ModifyLabel.Text = "New Y-Offset Value";
            }
            else if (_mode == ElementModifyMode.ZOffset)
            { // Modifying the Z offset
                this.ModifyLabel.Text = "New Z-Offset Value";
            }
            else if (_mode == ElementModifyMode.ZJustification)
            { // Modifying the Z justification
                // Justification mode edits a choice, not a number, so the edit box is disabled and
                // the combo enabled. Every other mode leaves the combo disabled.
                this.ModifyLabel.Text = "";
                NewValueEdit.IsEnabled = false;
                JustificationCombo.IsEnabled = true;
            }

            // Clearing the items can raise JustificationCombo_SelectionChanged with index -1,
            // which it ignores. Selecting index 0 afterwards stores 0 in ZJustify. The order of
            // the items defines the stored value: Top 0, Center 1, Origin 2, Bottom 3.
            JustificationCombo.Items.Clear();
            JustificationCombo.Items.Add("Top");
            JustificationCombo.Items.Add("Center");
            JustificationCombo.Items.Add("Origin");
            JustificationCombo.Items.Add("Bottom");
            JustificationCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Execute external command with no regard to previous exceptions.
        /// External command executes under Idling event.
        /// </summary>
        private void MakeRequest(RequestId request)
        {
            // The request is stored before Raise so the handler finds it when Revit runs the
            // event. Raise only queues the event, so this returns before the element is changed.
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Lengths are parsed in the project's length units, the angle as a plain number of
            // degrees; values are stored without checks before the request is raised.
            double dLength = FenveLor.HelperClasses.GeneralUtils.GetLengthD1(NewValueEdit.Text);
            // Only the field for the current mode is written. ZJustification mode writes none of
            // them and relies on ZJustify below.
            if (_mode == ElementModifyMode.Angle)
            { // Modifying the Rotation Angle
                // TryParse writes straight into the shared field with the current culture, so text
                // that does not parse sets the angle to 0.
                double.TryParse(NewValueEdit.Text, out FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.m_dRotationAngle);
            }
            else if (_mode == ElementModifyMode.Height)
            { // Modifying the Height
                FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.WallHeight = dLength;
            }
            else if (_mode == ElementModifyMode.Length)
            { // Modifying the length/distance
                FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.WallLength = dLength;
            }
            else if (_mode == ElementModifyMode.XOffset)
            { // Modifying the X offset
                FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.XOffset = dLength;
            }
            else if (_mode == ElementModifyMode.YOffset)
            { // Modifying the Y offset
                FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.YOffset = dLength;
            }
            else if (_mode == ElementModifyMode.ZOffset)
            {
                FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.ZOffset = dLength;
            }

            // ZJustify is written in every mode, not only ZJustification, from the combo's index,
            // which is 0 (Top) unless the user changed it.
            int n = JustificationCombo.SelectedIndex;
            FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.ZJustify = n;

            // The window stays open after the request is raised; Cancel is the button that closes
            // it.
            MakeRequest(RequestId.UpdateElement);

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Returns false for a null or read-only parameter. It throws when the parameter does not
        /// store a double, and otherwise returns what Parameter.Set reports.
        /// </summary>
        public bool SetParameter(Parameter parameter, double value)
        {
            bool success = false;

            // check that the parameter exists and is not read-only
            if (parameter != null && true != parameter.IsReadOnly)
            {
                StorageType st = parameter.StorageType;
                if (StorageType.Double != st)
                {
                    throw new Exception("The storagetypes of value and parameter are different!");
                }
                success = parameter.Set(value);
            }

            return success;
        }

        public Parameter FindWithBuiltinParameterID(Wall wall)
        {
            // ELEM_TYPE_PARAM is the parameter whose value is the element's type id.
            BuiltInParameter id = BuiltInParameter.ELEM_TYPE_PARAM;
            return wall.get_Parameter(id);
        }
        /// <summary>
        /// Get BH data.
        /// </summary>
        private bool GetBH(Element ele, ref string b, ref string h)
        {
            // Names must be exactly "b" and "h", case included, with double storage. Values come
            // from AsValueString, so they are display text in the document's units. n counts
            // matches, so the result is true when exactly two were seen, for example one b and one
            // h.
            int n = 0;
            foreach (Parameter p in ele.Parameters)
            {
                string name = p.Definition.Name;
                if (name.Equals("b"))
                    if (p.StorageType == StorageType.Double)
                    {
                        b = p.AsValueString();
                        n++;
                    }
                if (name.Equals("h"))
                    if (p.StorageType == StorageType.Double)
                    {
                        h = p.AsValueString();
                        n++;
                    }
            }
            return (n == 2);
        }

        private string GetFamilyName(Element ele)
        {
            // Returns the first string parameter named Family Name in any letter case. A parameter
            // with that name but another storage type is skipped, and "" means none was found.
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.ToString().Equals("Family Name", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.String)
                        return p.AsString();
                }
            }
            return "";
        }

        private string GetTypeName(Element ele)
        {
            // Same search as GetFamilyName, for a parameter named Type Name.
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.ToString().Equals("Type Name", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.String)
                        return p.AsString();
                }
            }
            return "";
        }


        private bool GetR(Element ele, ref string r)
        {
            // Reads the double parameter named exactly "b" into r as display text. It returns true
            // only when exactly one such parameter was found.
            int n = 0;
            foreach (Parameter p in ele.Parameters)
            {
                string name = p.Definition.Name;
                if (name.Equals("b"))
                    if (p.StorageType == StorageType.Double)
                    {
                        r = p.AsValueString();
                        n++;
                    }
            }
            return n == 1;
        }
        /// <summary>
        /// Get Width Depth
        /// </summary>
        private bool GetWidthDepth(Element ele, ref string b, ref string h)
        {
            int n = 0;
            foreach (Parameter p in ele.Parameters)
            {
                string name = p.Definition.Name;
                // Width or b fills b, and Depth or h fills h, in any letter case. When both
                // spellings exist, the later parameter wins and both are counted, so true needs
                // exactly two matches in all.
                if (name.Equals("Width", StringComparison.CurrentCultureIgnoreCase) || name.Equals("b", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        b = p.AsValueString();
                        n++;
                    }
                }

                if (name.Equals("Depth", StringComparison.CurrentCultureIgnoreCase) || name.Equals("h", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        h = p.AsValueString();
                        n++;
                    }
                }
            }
            return (n == 2);
        }

        private bool GetDiameter(Element ele, ref string r)
        {
            // Same counting as GetR, for a double parameter named Diameter in any letter case.
            int n = 0;
            foreach (Parameter p in ele.Parameters)
            {
                string name = p.Definition.Name;
                if (name.Equals("Diameter", StringComparison.CurrentCultureIgnoreCase))
                    if (p.StorageType == StorageType.Double)
                    {
                        r = p.AsValueString();
                        n++;
                    }
            }
            return n == 1;
        }

        /// <summary>
        /// Convert parameter to string.
        /// </summary>
        static string ParamaterToString(Parameter P)
        {
            // A null parameter and a StorageType.None parameter both give "none". Doubles give the
            // raw internal value formatted with the current culture, not the display string, and
            // an ElementId gives its numeric Value.
            string s = "none";
            if (P == null)
                return s;
            switch (P.StorageType)
            {
                case StorageType.Double:
                    double d = P.AsDouble();
                    s = d.ToString();
                    break;
                case StorageType.Integer:
                    int i = P.AsInteger();
                    s = i.ToString();
                    break;
                case StorageType.String:
                    s = P.AsString();
                    break;
                case StorageType.ElementId:
                    s = P.AsElementId().Value.ToString();
                    break;
                case StorageType.None:
                    break;
            }
            return s;
        }

        public void GetWallLength(Wall f, ref MaterialData md)
        {
            // The length goes through ParamaterToString and back through GetLengthD before
            // GetLengthS formats it, while the height is formatted from AsDouble directly. A
            // missing parameter leaves that field of md unchanged.
            Parameter param = f.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
            if (param != null)
            {
                string s = ParamaterToString(param);
                double lengthD = 0;
                FenveLor.HelperClasses.GeneralUtils.GetLengthD(s, out lengthD);
                md.Length = FenveLor.HelperClasses.GeneralUtils.GetLengthS(lengthD);
            }

            Parameter param1 = f.get_Parameter(BuiltInParameter.WALL_ATTR_HEIGHT_PARAM);
            if (param1 != null)
            {
                double height = param1.AsDouble();
                md.Height = FenveLor.HelperClasses.GeneralUtils.GetLengthS(height);
            }
        }

        public void GetElementLength(FamilyInstance f, ref MaterialData md, ref double dAng)
        {
            // Instances that have CURVE_ELEM_LENGTH get their length and bend-direction angle.
            // Instances without it are handled as columns only when the category name is Columns
            // or Structural Columns; otherwise md and dAng stay as passed.
            Parameter param = f.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
            if (param != null)
            {
                string s = ParamaterToString(param);
                double lengthD = 0;
                FenveLor.HelperClasses.GeneralUtils.GetLengthD(s, out lengthD);
                md.Length = FenveLor.HelperClasses.GeneralUtils.GetLengthS(lengthD);
                Parameter param1 = f.get_Parameter(BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);

                if (param1 != null)
                {
                    dAng = param1.AsDouble();
                    // Radians to degrees: an angle of pi/2 gives 90.
                    dAng = dAng * 180 / Math.PI;
                }
            }
            else if (md.Category.Equals("Columns", StringComparison.CurrentCultureIgnoreCase) || md.Category.Equals("Structural Columns", StringComparison.CurrentCultureIgnoreCase))
            {
                double height = 0;
                GetColumnHeight(f, ref height, ref dAng);
                // A column's height is stored in md.Length, so Length mode shows a column's
                // height.
                md.Length = FenveLor.HelperClasses.GeneralUtils.GetLengthS(height);
            }
        }

        public void GetColumnHeight(Element f, ref double h, ref double dAng)
        {
            LocationPoint lp = f.Location as LocationPoint;
            if (lp != null)
            {
                // The rotation is converted to degrees (0.5236 rad gives about 30) and is set even
                // when the height cannot be worked out below.
                dAng = lp.Rotation * 180 / Math.PI;
            }

            Parameter bi_colHeight = f.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
            Parameter bi_topLevel = f.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            Parameter bi_baseLevel = f.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            Parameter bi_baseOffset = f.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);

            // h changes only when all four parameters exist and both ids resolve to Level elements
            // in LINKo7GV.Doc; otherwise the caller's value stays.
            if (bi_colHeight != null && bi_topLevel != null && bi_baseLevel != null && bi_baseOffset != null)
            {
                ElementId topId = bi_topLevel.AsElementId();
                ElementId bottomId = bi_baseLevel.AsElementId();

                Level topLevel = FenveLor.HelperClasses.LINKo7GV.Doc.GetElement(topId) as Level;
                Level bottomLevel = FenveLor.HelperClasses.LINKo7GV.Doc.GetElement(bottomId) as Level;

                if (topLevel != null && bottomLevel != null)
                {
                    double colHeight = bi_colHeight.AsDouble();
                    double bottomOffset = bi_baseOffset.AsDouble();

                    double bottomElevation = bottomLevel.Elevation;
                    double topElevation = topLevel.Elevation;

                    // The height runs from base level plus base offset to top level plus top
                    // offset, in internal length units. For example, a top level at 12 with offset
                    // -1 and a base at 0 with offset 0.5 gives 12 - 1 - 0.5 = 10.5.
                    h = topElevation + colHeight - (bottomElevation + bottomOffset);
                }
            }
        }
        private void ElementListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.ElementListBox.SelectedIndex;
            if (index < 0)
                return;

            // Guards against the list and m_SelectedObjects being out of step.
            if (FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count <= index)
                return;

            Element f = FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.m_SelectedObjects[index];
            double dAngleRotation = 0;
            // md starts fresh for each selection. Elements that are neither walls nor family
            // instances get only the category filled.
            MaterialData md = new MaterialData();
            md.Category = f.Category.Name;

            if (f is Wall)
            {
                Wall w = (Wall)f;
                GetWallLength(w, ref md);
            }
            else if (f is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)f;

                GetElementLength(fi, ref md, ref dAngleRotation);
            }

            // The box falls back to 0.0. Only Height, Length and Angle show the element's current
            // value, so the offset modes always start from 0.0.
            NewValueEdit.Text = "0.0";
            if (_mode == ElementModifyMode.Height)
            {
                NewValueEdit.Text = md.Height;
                return;
            }

            if (_mode == ElementModifyMode.Length)
            {
                NewValueEdit.Text = md.Length;
                return;
            }

            if (_mode == ElementModifyMode.Angle)
            {
                // dAngleRotation is already in degrees here, taken from a curve element's bend
                // angle or a column's rotation, and stays 0 for walls.
                NewValueEdit.Text = FenveLor.HelperClasses.GeneralUtils.GetAngle(dAngleRotation);
                return;
            }
        }

        private void JustificationCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 occurs while the items are cleared and is ignored. Any other choice is
            // stored at once, and OK stores the same index again.
            int index = this.JustificationCombo.SelectedIndex;
            if (index < 0)
                return;

            FenveLor.HelperClasses.LINKo7CurrentGlobalVars._savedState.ZJustify = index;
        }
    }
}
