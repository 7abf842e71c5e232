/*
 * Builds table data for display. TableDataRow holds one row of cell strings and the material it
 * came from. TableData either takes prepared rows after checking their widths, or builds rows from
 * materials by looking up each column's StandardName in GetValueFromKey. ColumnHeaders and Rows
 * can be set only in the constructors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenveLor.HelperClasses;
using System;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace FenveLor.Models
{    
    public class TableDataRow : ViewModelBase
    {
        List<string> _cells { get; set; }
        /// <summary>
        /// Stores the given list itself and raises no change event. Only later assignments through
        /// Cells notify.
        /// </summary>
        public TableDataRow(List<string> cells)
        {
            _cells = cells;
        }
        public List<string> Cells
        {
            get { return _cells; }
            set
            {
                if (_cells != value)
                {
                    _cells = value;
                    RaisePropertyChanged(() => Cells);
                }
            }
        }

        MaterialData _mat { get; set; }
        /// <summary>
        /// Keeps the material a row was built from, so callers can reach the source data behind the
        /// cells.
        /// </summary>
        public MaterialData Mat
        {
            get { return _mat; }
            set
            {
                if (_mat != value)
                {
                    _mat = value;
                    RaisePropertyChanged(() => Mat);
                }
            }
        }
    }
    public class TableData
    {
        
        /// <summary>
        /// Every row must have exactly one cell per header, or an ArgumentException with the
        /// message "rows" is thrown. An empty row collection passes. The lists are kept as given,
        /// not copied.
        /// </summary>
        public TableData(List<Topic> columnHeaders, ObservableCollection<TableDataRow> rows)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Cells.Count != columnHeaders.Count)
                {
                    throw new ArgumentException("rows");
                }
            }
            ColumnHeaders = columnHeaders;
            Rows = rows;
        }

        /// <summary>
        /// Resolves one column value from a material. Five fixed keys read fields directly. Any
        /// other key is looked up in the material's Keys, but only when Keys and Values have equal
        /// counts. A missing key or unequal counts give "". Matching is exact and case-sensitive.
        /// </summary>
        string GetValueFromKey(string s, MaterialData mat, REVUnits _unitType)
        {
            if (s.Equals("Cost"))
            {
                return mat.Cost;
            }
            if (s.Equals("UnitPrice"))
            {
                return mat.UnitPrice;
            }
            if (s.Equals("Volume"))
            {
                return mat.Volume;
            }
            if (s.Equals("Length"))
            {
                return mat.LengthS;
            }
            if (s.Equals("Count"))
            {
                return mat.Count;
            }

            // The lookup uses the first matching index. For example, with Keys
            // ["Size","LengthUnit"] and Values ["Size","x"], "Size" yields "" and "LengthUnit"
            // with Meter yields "m".
            if (mat.Values.Count == mat.Keys.Count)
            {
                for (int i = 0; i < mat.Keys.Count; i++)
                {
                    if (mat.Keys[i].Equals(s))
                    {
                        if (s.Equals("Size") && mat.Values[i].Equals("Size"))
                        {
                            return ""; 
                        }
                        else if (s.Equals("LengthUnit"))
                        {
                            if (_unitType == REVUnits.Foot) return "ft";
                            if (_unitType == REVUnits.Inch) return "in";
                            if (_unitType == REVUnits.Millimeter) return "mm";
                            if (_unitType == REVUnits.Centimeter) return "cm";
                            if (_unitType == REVUnits.Meter) return "m";
                        }
                        return mat.Values[i];
                    }
                }
            }
            return ""; 
        }

        /// <summary>
        /// Builds one row per material, in the material order. Each row has one cell per header,
        /// filled in header order. With no headers, each row gets an empty cell list.
        /// </summary>
        public TableData(List<Topic> columnHeaders, ObservableCollection<MaterialData> _CutMaterialDataArray, REVUnits _unitType)
        {
            Rows = new ObservableCollection<TableDataRow>();
            for (int i = 0; i < _CutMaterialDataArray.Count; ++i)
            {
                MaterialData MatItem = _CutMaterialDataArray[i];
                var _cells = new List<string>();
                int cnt = 0;
                foreach (Topic tp in columnHeaders)
                {
                    // The list is filled with "" first, so the second loop can assign cells by
                    // index.
                    _cells.Add(""); 
                }
                foreach (Topic tp in columnHeaders)
                {
                    string vl = GetValueFromKey(tp.StandardName, MatItem, _unitType);
                    _cells[cnt] = vl;
                    cnt++; 
                }
                TableDataRow tabdata = new TableDataRow(_cells);
                tabdata.Mat = _CutMaterialDataArray[i];
                Rows.Add(tabdata);
            }
            ColumnHeaders = columnHeaders;
        }
        /// <summary>
        /// These have no setter and are assigned only in the constructors.
        /// </summary>
        public List<Topic> ColumnHeaders { get; }

        public ObservableCollection<TableDataRow> Rows { get; }
    }
}
