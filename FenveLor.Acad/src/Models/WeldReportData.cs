/*
 * One weld report row stored as text: weld, size, type, line, service, spec, shop or field, spool
 * and model. Each value starts as an empty string rather than null.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices; 

namespace FenveLor.Models
{
    public class WeldReportData
    {  
        public string Weld { get; set; } = "";
        public string Size { get; set; } = "";
        public string Type { get; set; } = "";
        public string Line { get; set; } = "";
        public string Service { get; set; } = "";
        public string Spec { get; set; } = "";
        public string Shop_Field { get; set; } = "";
        public string Spool { get; set; } = "";
        public string Model { get; set; } = "";
    }
}
