/*
 * Holds the display and selection state of one model element for a data-bound list. The element's
 * properties arrive as two parallel lists, PropNames and PropValues, which are matched by
 * position. SetIFCProp reads a few known property names from those lists and copies them into
 * Name, Category, FamilyType and UserData. IsEqualTo decides whether two entries stand for the
 * same element. IsSelected notifies bound views when the selection changes.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using FenveLor.Models;

namespace FenveLor.ViewModels
{
    public class FamilyInstancedata : ViewModelBase
    {
        public string Name { get; set; } = "";
        public string Category { get; set; } = "";
        public string Level { get; set; } = "";
        public string FamilyType { get; set; } = "";
        public string Material { get; set; } = "";
        public string UserData { get; set; } = "";
        public ElementData ElementData { get; set; } = new ElementData();
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public ElementId Eid { get; set; }
        public int Index { get; set; }
        public Guid _Guid { get; set; }
        private bool _IsSelected { get; set; }
        public FamilyInstancedata()
        {
            Name = "";
            Level = "";
            Category = "";
            FamilyType = "";
            Material = "";
            Eid = null;
            _IsSelected = false;
        }

        /// <summary>
        /// Two entries match if their _Guid values are equal; failing that, they match if Name,
        /// Category and Eid all agree, with Eid compared using ==.
        /// </summary>
        public bool IsEqualTo(FamilyInstancedata fm)
        {
            if (fm._Guid.Equals(this._Guid))
                return true;
            else if (Name.Equals(fm.Name) && Category.Equals(fm.Category) && Eid == fm.Eid)
                return true;
            return false;
        }
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // Raises the change event only on a real change, so setting the same value again
                // does not trigger bound views.
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }




        public bool IsIFC { get; set; }
        /// <summary>
        /// Walks PropNames and PropValues in step by index and returns the first value whose name
        /// matches and is not null. It returns "" when nothing matches, so callers can test Length.
        /// PropValues must be at least as long as PropNames, or the index lookup throws.
        /// </summary>
        private string FindProp(string s)
        {
            int i = 0;
            foreach (string pn in this.PropNames)
            {
                if (pn.Equals(s) && this.PropValues[i] != null)
                    return PropValues[i];
                i++;
            }
            return "";
        }
        /// <summary>
        /// Must be called after PropNames and PropValues are filled, because an empty property
        /// leaves the current field value unchanged.
        /// </summary>
        public void SetIFCProp()
        {

            string s = FindProp("PartFamilyLongDesc");
            if (s != null && s.Length > 0)
            {
                this.Name = s;
            }
            s = FindProp("PnPClassName");
            if (s.Length > 0)
            {
                // For example, PnPClassName "Pipe" sets FamilyType to the enum name
                // "OST_PipeCurves" and Category to "Pipe"; any other class name only sets
                // Category.
                if (s.Equals("Pipe"))
                {
                    this.FamilyType = BuiltInCategory.OST_PipeCurves.ToString();
                }
                this.Category = s;
            }
            s = FindProp("PartSizeLongDesc");
            if (s.Length > 0)
            {
                this.UserData = s;
            }
        }

    }
}
