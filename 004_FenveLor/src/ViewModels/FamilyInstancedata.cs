/*
 * Holds one element row for a WPF list: display strings, the Revit ElementId, and parallel
 * PropNames/PropValues lists from which SetIFCProp fills Name, Category, FamilyType and UserData.
 * A selection change raises a property-changed notification through the ViewModelBase helper.
 * IsEqualTo matches rows by Guid, or else by name, category and id.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using FenveLor.Models;

namespace FenveLor.ViewModels
{
    public class FamilyInstancedata : ViewModelBase
    {
        public string Name { get; set; } = "";//Autodesk.Revit.DB.Family name
        public string Category { get; set; } = "";
        public string Level { get; set; } = "";
        public string FamilyType { get; set; } = "";
        public string Material { get; set; } = "";
        public string UserData { get; set; } = "";
        public ElementId Eid { get; set; }
        public int Index { get; set; }
        public Guid _Guid { get; set; }
        private bool _IsSelected { get; set; }
        public ElementData ElementData { get; set; } = new ElementData();
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();

        /// <summary>
        /// Resets the text fields a second time after their initializers; Eid is left null until a
        /// caller assigns it.
        /// </summary>
        public FamilyInstancedata()
        {
            this.Name = "";
            this.Level = "";
            this.Category = "";
            this.FamilyType = "";
            this.Material = "";
            this.Eid = null;
            this._IsSelected = false;
        }
        /// <summary>
        /// Two rows match when their Guids are equal, or else when Name, Category and Eid all
        /// agree; fm must not be null.
        /// </summary>
        public bool IsEqualTo(FamilyInstancedata fm)
        {
            if (fm._Guid.Equals(_Guid))
                return true;
            if (this.Name.Equals(fm.Name))
                if(this.Category.Equals(fm.Category))
                    if(this.Eid == fm.Eid)
                        return true;
            return false;
        }
        public  bool IsSelected
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                // Notifies only on an actual change, so setting the same value again raises no
                // event.
                if (this._IsSelected != value)
                {
                    this._IsSelected = value;
                    this.RaisePropertyChanged(() => this.IsSelected);
                }
            }
        }
        public bool IsIFC { get; set; }
        /// <summary>
        /// Walks PropNames and PropValues in step by index and returns the first value whose name
        /// equals s exactly and is not null. A null value lets the scan go on to a later entry with
        /// the same name, and no match gives an empty string.
        /// </summary>
        private string FindProp(string s)
        {
            int i = 0;
            foreach (string xd in this.PropNames)
            {
                if (xd.Equals(s))
                    if (this.PropValues[i] != null)
                        return this.PropValues[i];
                i += 1;
            }
            return "";
        }
        /// <summary>
        /// Each property overwrites its target only when it is found with text. For example,
        /// PnPClassName "Pipe" sets Category to "Pipe" and FamilyType to "OST_PipeCurves", while
        /// any other class name changes Category only.
        /// </summary>
        public void SetIFCProp()
        {
            string data = "";
            data = FindProp("PartFamilyLongDesc");
            if (data != null && data.Length > 0)
            { 
                Name = data;
            }
            data = FindProp("PnPClassName");
            if(data.Length > 0)
            {
                if (data.Equals("Pipe"))
                    FamilyType = BuiltInCategory.OST_PipeCurves.ToString();
                Category = data;
            }
                
            data = FindProp("PartSizeLongDesc");
            if (data.Length > 0)
                this.UserData = data;
        }
    }
}
