/*
 * A plain container that pairs a file path and its Document with the names, symbol names, element
 * types and built-in categories collected from it. Names is a HashSet, so repeated names collapse,
 * while SymbolNames keeps duplicates and order. The constructor creates all four collections
 * empty, but FilePath and Document start null.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Views;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using View = Autodesk.Revit.DB.View;

namespace FenveLor.HelperClasses
{
    public class DuplicatesInFile
    {
        public HashSet<string> Names;
        public List<string> SymbolNames;
        public string FilePath;
        public List<BuiltInCategory> Category;
        public List<ElementType> FamilySymbols;
        public Document Document;

        public DuplicatesInFile()
        {
            Names = new HashSet<string>();
            SymbolNames = new List<string>();
            FamilySymbols = new List<ElementType>();
            Category = new List<BuiltInCategory>();
        }
    }
}
