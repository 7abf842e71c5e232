/*
 * A simple name and path pair; the constructor sets both, and the public setters let callers
 * change them afterward.
 */
using Autodesk.Revit.DB;
using FenveLor.ViewModels;
using System.Windows;

namespace FenveLor.HelperClasses
{
    public class RevitTemplate
    {

        public string Name { get; set; }
        public string Path { get; set; }

        public RevitTemplate(string sName, string sPath)
        {
            Name = sName;
            Path = sPath;
        }

    }
}
