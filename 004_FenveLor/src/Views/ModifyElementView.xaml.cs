/*
 * Edits one property (angle, height, length, X/Y/Z offset or Z justification) of Revit elements
 * already selected and held in the shared saved state. The edit mode is read from that state at
 * construction. On load, the element names fill a list, and selecting one fills the value box with
 * its current length, height or angle, read from Revit parameters and location. OK parses the
 * entered value into the matching saved-state field, stores the justification index, and raises an
 * ExternalEvent so that the RequestHandler applies the change in Revit's API context. The window
 * stays open after OK, so several edits can be sent in a row.
 */
using System;
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Controls;
using System.Windows.Media;

using FenveLor.ViewModels;
using FenveLor.HelperClasses;
using FenveLor.Events;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for ModifyElementView_Pro.xaml
    /// </summary>
    public partial class ModifyElementView : Window
    {
        /// <summary>
        /// Fixed for the window's lifetime, so a different mode needs a new window.
        /// </summary>
        private ElementModifyMode _mode;

        BuiltInCategory cat = BuiltInCategory.OST_Columns;

        ExternalEvent m_ExEvent;
        RequestHandler m_Handler;

        public bool OK;

        public ModifyElementView(ExternalEvent exEvent, RequestHandler handler)
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png") as ImageSource;
            Title = "[PLANTo3 " + LINKo7GV.AppType + "] Modify Element Property";
            m_ExEvent = exEvent;
            m_Handler = handler;
            _mode = LINKo7CurrentGlobalVars._savedState._ElementModifyMode;
        }

        /// <summary>
        /// Label, value box and combo are set up according to _mode.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
            ElementListBox.Items.Clear();
            int i = 0;
            // Names are listed in the same order as m_SelectedObjects, so a list index addresses
            // that collection directly in ElementListBox_SelectionChanged.
            foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
            {
                ElementListBox.Items.Add(ele.Name);
                if (i == 0)
                    cat = (BuiltInCategory)ele.Category.Id.IntegerValue;
                i++;
            }
            // Setting index 0 fires SelectionChanged, which fills the value box for the first
            // element. With an empty selection the index stays -1 and that handler returns early.
            ElementListBox.SelectedIndex = 0;

            JustificationCombo.IsEnabled = false;
            ModifyLabel.Text = "New Value";
            if (_mode == ElementModifyMode.Angle)
                ModifyLabel.Text = "New Angle Value";
            else if (_mode == ElementModifyMode.Height)
                ModifyLabel.Text = "New Height Value";
            else if (_mode == ElementModifyMode.Length)
                ModifyLabel.Text = "New Length Value";
            else if (_mode == ElementModifyMode.XOffset)
                ModifyLabel.Text = "New X-Offset Value";
            else if (_mode == ElementModifyMode.YOffset)
                ModifyLabel.Text = "New Y-Offset Value";
            else if (_mode == ElementModifyMode.ZOffset)
                ModifyLabel.Text = "New Z-Offset Value";
            else if (_mode == ElementModifyMode.ZJustification)
            {
                ModifyLabel.Text = "";
                NewValueEdit.IsEnabled = false;
                JustificationCombo.IsEnabled = true;
            }
            // Clearing fires JustificationCombo_SelectionChanged with index -1, which its guard
            // ignores. Setting index 0 then writes ZJustify = 0 (Top).
            JustificationCombo.Items.Clear();
            JustificationCombo.Items.Add("Top");
            JustificationCombo.Items.Add("Center");
            JustificationCombo.Items.Add("Origin");
            JustificationCombo.Items.Add("Bottom");
            JustificationCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// The request id is stored in the handler before Raise, because Revit runs the handler
        /// later and it reads the pending request at that point.
        /// </summary>
        private void MakeRequest(RequestId request)
        {
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();

        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Whatever the mode, the text is parsed as a length, including angles. The offsets and
            // justification modes start from "0.0" because SelectionChanged reads no current value
            // for them.
            double dValue = GeneralUtils.GetLengthD1(NewValueEdit.Text);
            if (_mode == ElementModifyMode.Angle)
                LINKo7CurrentGlobalVars._savedState.m_dRotationAngle = dValue;
            else if (_mode == ElementModifyMode.Height)
                LINKo7CurrentGlobalVars._savedState.WallHeight = dValue;
            else if (_mode == ElementModifyMode.Length)
                LINKo7CurrentGlobalVars._savedState.WallLength = dValue;
            else if (_mode == ElementModifyMode.XOffset)
                LINKo7CurrentGlobalVars._savedState.XOffset = dValue;
            else if (_mode == ElementModifyMode.YOffset)
                LINKo7CurrentGlobalVars._savedState.YOffset = dValue;
            else if (_mode == ElementModifyMode.ZOffset)
                LINKo7CurrentGlobalVars._savedState.ZOffset = dValue;
            // ZJustify is written in every mode, not only ZJustification. Indexes follow the combo
            // order: 0 Top, 1 Center, 2 Origin, 3 Bottom.
            int i = JustificationCombo.SelectedIndex;
            LINKo7CurrentGlobalVars._savedState.ZJustify = i;
            MakeRequest(RequestId.UpdateElement);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Returns false without throwing for a null or read-only parameter. It throws when the
        /// parameter does not store a double, and otherwise returns the result of Parameter.Set.
        /// </summary>
        public bool SetParameter(Parameter parameter, double value)
        {
            Boolean b = false;
            if (null != parameter && !parameter.IsReadOnly)
            {
                StorageType parmSType = parameter.StorageType;
                if (StorageType.Double != parmSType)
                {
                    throw new System.Exception("The storagetypes of value and parameter are different!");
                }

                b = parameter.Set(value);
            }

            return b;
        }
        /// <summary>
        /// Returns the wall's base offset parameter, or whatever get_Parameter yields when the wall
        /// lacks it.
        /// </summary>
        public Parameter FindWithBuiltinParameterID(Wall wall)
        {
            BuiltInParameter param = BuiltInParameter.WALL_BASE_OFFSET;
            Parameter parameter = wall.get_Parameter(param);

            return parameter;
        }

        /// <summary>
        /// Matches are case-sensitive and later matches overwrite earlier ones. The count must be
        /// exactly 2, so two "b" parameters and no "h" also return true.
        /// </summary>
        private bool GetBH(Element ele, ref string b, ref string h)
        {
            int i = 0;
            foreach (Parameter p in ele.Parameters)
            {
                string name = p.Definition.Name;
                if (name.Equals("b") && p.StorageType == StorageType.Double)
                {
                    b = p.AsValueString();
                    i++;
                }
                if (name.Equals("h") && p.StorageType == StorageType.Double)
                {
                    h = p.AsValueString();
                    i++;
                }
            }
            return i == 2;
        }
        /// <summary>
        /// Returns the first string-typed "Family Name" parameter, matched ignoring case, or "" if
        /// there is none. A same-named parameter of another storage type is skipped.
        /// </summary>
        private string GetFamilyName(Element ele)
        {
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.Equals("Family Name", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.String)
                    {
                        return p.AsString();
                    }
                }
            }
            return "";
        }
        private string GetTypeName(Element ele)
        {
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.Equals("Type Name", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.String)
                    {
                        return p.AsString();
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Reads the double parameter named exactly "b" into r. It succeeds only when one such
        /// parameter exists.
        /// </summary>
        private bool GetR(Element ele, ref string r)
        {
            int i = 0;
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.Equals("b") && p.StorageType == StorageType.Double)
                {
                    r = p.AsValueString();
                    i++;
                }
            }
            return i == 1;
        }
        /// <summary>
        /// "Width" or "b" fill b, and "Depth" or "h" fill h, all matched ignoring case. True needs
        /// exactly two hits in total, so a family with both Width and b but no depth also passes.
        /// </summary>
        private bool GetWidthDepth(Element ele, ref string b, ref string h)
        {
            int i = 0;
            foreach (Parameter p in ele.Parameters)
            {
                string name = p.Definition.Name;
                if (name.Equals("Width", StringComparison.CurrentCultureIgnoreCase) ||
                    name.Equals("b", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        b = p.AsValueString();
                        i++;
                    }
                }
                if (name.Equals("Depth", StringComparison.CurrentCultureIgnoreCase) ||
                    name.Equals("h", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        h = p.AsValueString();
                        i++;
                    }
                }
            }
            return i == 2;
        }
        /// <summary>
        /// True only when exactly one double "Diameter" parameter exists, and r then holds its
        /// display string.
        /// </summary>
        private bool GetDiameter(Element ele, ref string r)
        {
            int i = 0;
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.Equals("Diameter", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (p.StorageType == StorageType.Double)
                    {
                        r = p.AsValueString();
                        i++;
                    }
                }
            }
            return i == 1;
        }
        /// <summary>
        /// Gives the raw stored value, not the unit-formatted display string. A double prints in
        /// Revit internal units with current-culture formatting, and an ElementId prints as its
        /// integer value. It returns "none" for a null parameter or storage type None, and a string
        /// parameter can yield null.
        /// </summary>
        private static string ParamaterToString(Parameter P)
        {
            string value = "none";
            if (P == null) { return value; }

            switch (P.StorageType)
            {
                case StorageType.Double:
                    Double d = P.AsDouble();
                    value = d.ToString();
                    break;
                case StorageType.Integer:
                    int id = P.AsInteger();
                    value = id.ToString();
                    break;
                case StorageType.String:
                    value = P.AsString();
                    break;
                case StorageType.None:
                    break;
                case StorageType.ElementId:
                    value = P.AsElementId().IntegerValue.ToString();
                    break;
            }
            return value;
        }
        /// <summary>
        /// Length goes through a string round trip (raw double to text, parsed by GetLengthD, then
        /// formatted by GetLengthS). Height is formatted straight from the unconnected-height
        /// double. A missing parameter leaves that field of md unchanged.
        /// </summary>
        public void GetWallLength(Wall f, ref MaterialData md)
        {
            Parameter lengthP = f.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
            if (null != lengthP)
            {
                var R = ParamaterToString(lengthP);
                double l = 0;
                GeneralUtils.GetLengthD(R, out l);
                md.Length = GeneralUtils.GetLengthS(l);
            }
            Parameter heightP = f.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            if (null != heightP)
            {
                double thick = heightP.AsDouble();
                md.Height = GeneralUtils.GetLengthS(thick);
            }
        }

        /// <summary>
        /// Curve-driven instances that have a length parameter get their length and rotation angle.
        /// Otherwise only column categories get a height, computed from levels. Other instances
        /// leave md.Length and dAng unchanged.
        /// </summary>
        public void GetElementLength(FamilyInstance f, ref MaterialData md, ref double dAng)
        {
            Parameter lengthP = f.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
            if (null != lengthP)
            {
                var R = ParamaterToString(lengthP);
                double l = 0;
                GeneralUtils.GetLengthD(R, out l);
                md.Length = GeneralUtils.GetLengthS(l);

                Parameter angleP = f.get_Parameter(BuiltInParameter.ROTATION_ANGLE);
                if (null != angleP)
                {
                    // Radians to degrees, for example π/2 gives 90.
                    dAng = angleP.AsDouble() * 180 / Math.PI;
                }
            }
            else if (md.Category.Equals("Columns", StringComparison.CurrentCultureIgnoreCase) ||
                     md.Category.Equals("Structural Columns", StringComparison.CurrentCultureIgnoreCase))
            {
                double h = 0.0;
                GetColumnHeight(f, ref h, ref dAng);
                md.Length = GeneralUtils.GetLengthS(h);
            }
        }
        /// <summary>
        /// h is changed only when all four level and offset parameters exist and both level ids
        /// resolve to Level elements in LINKo7GV.Doc. dAng is changed only for point-located
        /// elements.
        /// </summary>
        public void GetColumnHeight(Element f, ref double h, ref double dAng)
        {
            LocationPoint p = f.Location as LocationPoint;
            if (null != p)
            {
                dAng = p.Rotation * 180 / Math.PI;
            }
            Parameter baseOffset = f.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
            Parameter levelP = f.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            Parameter topLevelP = f.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            Parameter topOffsetP = f.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
            if (null != baseOffset && null != levelP && null != topLevelP && null != topOffsetP)
            {
                ElementId levelId = levelP.AsElementId();
                ElementId topLevelId = topLevelP.AsElementId();
                Level level = LINKo7GV.Doc.GetElement(levelId) as Level;
                Level topLevel = LINKo7GV.Doc.GetElement(topLevelId) as Level;
                if (null != level && null != topLevel)
                {
                    double baseOffsetV = baseOffset.AsDouble();
                    double topOffsetV = topOffsetP.AsDouble();
                    double baseLevel = level.Elevation;
                    double topLevelV = topLevel.Elevation;
                    // Each offset is added to its own level's elevation. Example: base 0, top
                    // 10, base offset 1, top offset 2 gives (10+2)-(0+1)=11, which is top minus
                    // base.
                    h = (topLevelV + topOffsetV) - (baseLevel + baseOffsetV);
                }
            }
        }
        /// <summary>
        /// Refills the value box with the chosen element's current value in the form the mode
        /// expects.
        /// </summary>
        private void ElementListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            double dAng = 0;
            int index = ElementListBox.SelectedIndex;
            if (index < 0) return;
            // Guards against the list and the shared selection falling out of step.
            if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count <= index) return;

            Element ele = LINKo7CurrentGlobalVars._savedState.m_SelectedObjects[index];
            MaterialData md = new MaterialData();
            md.Category = ele.Category.Name;

            // Walls never set dAng, so Angle mode shows 0 for a wall.
            if (ele is Wall)
            {
                Wall f = (Wall)ele;
                GetWallLength(f, ref md);
            }
            else if (ele is FamilyInstance)
            {
                FamilyInstance f = (FamilyInstance)ele;
                GetElementLength(f, ref md, ref dAng);
            }

            // Offset and justification modes keep this placeholder because no current value is
            // read for them.
            NewValueEdit.Text = "0.0";
            if (_mode == ElementModifyMode.Height)
                NewValueEdit.Text = md.Height;
            else if (_mode == ElementModifyMode.Length)
                NewValueEdit.Text = md.Length;
            else if (_mode == ElementModifyMode.Angle)
                NewValueEdit.Text = GeneralUtils.GetAngle(dAng);
        }

        /// <summary>
        /// Keeps ZJustify in step with the combo as soon as the choice changes, before OK is
        /// pressed.
        /// </summary>
        private void JustificationCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i = JustificationCombo.SelectedIndex;
            // -1 occurs while the combo is being cleared or has no selection, and is not stored.
            if (i < 0)
                return;
            LINKo7CurrentGlobalVars._savedState.ZJustify = i;
        }
    }
}
