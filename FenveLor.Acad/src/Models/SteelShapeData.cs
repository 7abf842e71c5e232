/*
 * Builds a catalog of steel section shapes from a folder tree. It collects .rfa and .txt files,
 * pairs each .rfa with the .txt of the same name in the same folder, and parses that text file as
 * comma-separated rows. The first row names the properties through fields of the form name##...,
 * and each later row becomes one SteelShape whose type comes from keywords in the text file's
 * path. SetAllSteelShapesdata is the entry point: it clears all collected state, walks the input,
 * parses, and finally sorts the shapes into per-type lists on a fresh SteelShapeGroup.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace FenveLor.Models
{
    public class SteelShapeData
    {
        public string _unitSys = "US METRIC";
        public bool _baisc = true;
        /// <summary>
        /// Replaced with a new instance on every SetAllSteelShapesdata call, so a reference taken
        /// before a reload keeps the old lists.
        /// </summary>
        public SteelShapeGroup _SteelShapeGroup = new SteelShapeGroup();
        /// <summary>
        /// Flat list of every parsed shape across all paired files; it is cleared at the start of
        /// each load and then distributed into _SteelShapeGroup.
        /// </summary>
        private List<SteelShape> _SteelShapes = new List<SteelShape>();
        /// <summary>
        /// Family file paths that found a matching text file, in the order they were paired.
        /// </summary>
        private List<string> SteelFamilyFiles = new List<string>();
        private List<string> SteelTextFiles = new List<string>();
        /// <summary>
        /// Raw results of the file walk, filled by ProcessFile; the pairing loop reads them, and
        /// they are cleared on each load.
        /// </summary>
        private List<string> rfafiles = new List<string>();
        private List<string> txtFiles = new List<string>();

        /// <summary>
        /// Fills the properties of one shape from a split data row, where types holds the header
        /// property names in order. Header name i is read from row column i + 1, since column 0
        /// carries the shape name (see ShapeName in the caller). Example: types [Width, Height] and
        /// row "W10,5.75,9.73" give Width 5.75 and Height 9.73. Numbers are parsed with the
        /// invariant culture, so a dot is the decimal separator whatever the machine's locale.
        /// </summary>
        private void SetSteelData(
            ref SteelShape _SteelShape,
            List<string> types, 
            string[] sLineAll)
        {
            int i = 0;
            foreach (string type in types)
            {
                // Each name gets its own try, so a value that fails to parse, or a column absent
                // from a short row, leaves only that one property unchanged and the loop moves on
                // to the next name.
                try
                {
                    // Names must match exactly, including case and spacing; a name that matches
                    // none of these branches sets nothing.
                    if (type.Equals("Width"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.Width = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Height"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.Height = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Flange Thickness"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.FlangeThickness = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Web Thickness"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.WebThickness = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Flange Fillet"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.FlangeFillet = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Web Fillet"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.WebFillet = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Centroid Horizontal"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.CentroidHorizontal = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Flange Thickness Location"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.FlangeThicknessLocation = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Section Area"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.SectionArea = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Nominal Weight"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.NominalWeight = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Moment of Inertia strong axis"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.MomentofInertiastrongaxis = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Moment of Inertia weak axis"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.MomentofInertiaweakaxis = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Elastic Modulus strong axis"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.ElasticModulusstrongaxis = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Elastic Modulus weak axis"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.ElasticModulusweakaxis = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Plastic Modulus strong axis"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.PlasticModulusstrongaxis = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Plastic Modulus weak axis"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.PlasticModulusweakaxis = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Torsional Moment of Inertia"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.TorsionalMomentofInertia = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Warping Constant"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.WarpingConstant = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Principal Axes Angle"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.PrincipalAxesAngle = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Bolt Spacing"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.BoltSpacing = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Section Name Key"))
                    {
                        // The section key is kept as the raw column text without parsing, so it
                        // can be any string, including an empty one.
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.SectionNameKey = sLineAll[i + 1];
                    }
                    else if (type.Equals("Wall Nominal Thickness"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.WallNominalThickness = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Wall Design Thickness"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.WallDesignThickness = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Outer Fillet"))
                    {

                        if (sLineAll.Length + 1 > i)
                            _SteelShape.OuterFillet = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Inner Fillet"))
                    {

                        if (sLineAll.Length + 1 > i)
                            _SteelShape.InnerFillet = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Diameter"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.Diameter = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Top Web Fillet"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.TopWebFillet = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Bolt Spacing Shorter Flange"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.BoltSpacingShorterFlange = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Bolt Spacing 1 Longer Flange"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.BoltSpacing1LongerFlange = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Bolt Spacing 2 Longer Flange"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.BoltSpacing2LongerFlange = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                    else if (type.Equals("Perimeter"))
                    {
                        if (sLineAll.Length + 1 > i)
                            _SteelShape.Perimeter = Convert.ToDouble(sLineAll[i + 1], CultureInfo.InvariantCulture);
                    }
                }
                catch { }
                // i advances once per header name whether or not it matched or parsed, which keeps
                // types[i] paired with column i + 1.
                i++;
            }
        }

        /// <summary>
        /// Sets the shape type from a keyword found anywhere in s3, which the caller passes as the
        /// upper-cased text file path, so folder names count as well as the file name. The first
        /// match in this order wins, and nothing is changed when no keyword is found.
        /// </summary>
        private void SetShape(string s3, ref SteelShape _SteelShape)
        {
            // MC SHAPES is tested before C SHAPES because any text containing "MC SHAPES" also
            // contains "C SHAPES"; moving that check down would file MC sections as C.
            if (s3.Contains("MC SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.MC;
            else if (s3.Contains("C SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.C;
            else if (s3.Contains("HP SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.HP;
            else if (s3.Contains("HSS RECTANGULAR"))
                _SteelShape._SteelShapeType = SteelShapeType.HSSREC;
            else if (s3.Contains("HSS ROUND"))
                _SteelShape._SteelShapeType = SteelShapeType.HSSROUND;
            else if (s3.Contains("HSS SQUARE"))
                _SteelShape._SteelShapeType = SteelShapeType.HSSSQUARE;
            else if (s3.Contains("L EQUAL ANGLES"))
                _SteelShape._SteelShapeType = SteelShapeType.L;
            else if (s3.Contains("L UNEQUAL ANGLES"))
                _SteelShape._SteelShapeType = SteelShapeType.LU;
            else if (s3.Contains("M SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.M;
            else if (s3.Contains("MT SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.MT;
            else if (s3.Contains("PIPE"))
                _SteelShape._SteelShapeType = SteelShapeType.PIPE;
            else if (s3.Contains("S SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.S;
            else if (s3.Contains("ST SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.ST;
            else if (s3.Contains("W SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.W;
            else if (s3.Contains("WT SHAPES"))
                _SteelShape._SteelShapeType = SteelShapeType.WT;
            
        }

        /// <summary>
        /// Collects files depth-first: the files of the current folder go to ProcessFile before
        /// each subfolder is walked recursively, so every .rfa and .txt below targetDirectory
        /// reaches rfafiles or txtFiles.
        /// </summary>
        private void ProcessDirectory(string targetDirectory)
        {
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string fileName in fileEntries)
                ProcessFile(fileName);

            string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
            foreach (string subdirectory in subdirectoryEntries)
                ProcessDirectory(subdirectory);
        }

        /// <summary>
        /// Sorts one path by its upper-cased extension, so .rfa, .Rfa and .RFA are treated alike;
        /// paths with other extensions are ignored.
        /// </summary>
        private void ProcessFile(string path)
        {
            string ext = Path.GetExtension(path).ToUpper();
            if (ext.Contains(".RFA"))
                rfafiles.Add(path);
            else if (ext.Contains(".TXT"))
                txtFiles.Add(path);
        }

        /// <summary>
        /// Reloads the whole catalog from path, which may be a single file or a folder searched
        /// with all its subfolders; a path that is neither leaves every list empty. Earlier results
        /// are discarded first, so calling it twice does not duplicate shapes.
        /// </summary>
        public void SetAllSteelShapesdata(int flag, string path)
        {
            _SteelShapeGroup = new SteelShapeGroup();
            // _RevitSteelData is local and gathers the root and the paired family paths only for
            // the duration of this call.
            HelperClasses.RevitSteelData _RevitSteelData = new HelperClasses.RevitSteelData();
            _SteelShapes.Clear();
            SteelFamilyFiles.Clear();
            SteelTextFiles.Clear();
            rfafiles.Clear();
            txtFiles.Clear();

            _RevitSteelData.Root = path;
            if (File.Exists(path))            
                ProcessFile(path);            
            else if (Directory.Exists(path))            
                ProcessDirectory(path);
            
            // Every shape loaded here is tagged as a column; the struct type is not changed inside
            // the loop.
            StructType structtype = StructType.Column;
            foreach (string prfafile in rfafiles)
            {
                // Expected partner text file: same folder, same base name, .txt extension,
                // upper-cased so the comparison below ignores case. For example, Lib\W Shapes.rfa
                // expects LIB\W SHAPES.TXT.
                string filename = (Path.GetDirectoryName(prfafile) + "\\" + Path.GetFileNameWithoutExtension(prfafile)+".txt").ToUpper();
                foreach (string ptxtfile in txtFiles)
                {
                    string tmppath = ptxtfile.ToUpper();
                    // Only an exact full-path match pairs; an .rfa without such a text file
                    // contributes no shapes.
                    if (filename.Equals(tmppath))
                    {
                        SteelFamilyFiles.Add(prfafile);
                        _RevitSteelData.FullFamilyFilePaths.Add(prfafile);
                        // The file is read through the upper-cased path, which requires a file
                        // system that resolves names regardless of case. That same upper-cased
                        // path later feeds SetShape, whose keywords are all upper case.
                        string[] AllLines = File.ReadAllLines(tmppath);
                        
                        // i only marks the first line: it goes from 0 to 1 on the header and is
                        // never incremented again.
                        int i = 0;
                        List<string> types = new List<string>();
                        foreach (string line in AllLines)
                        {
                            if (i == 0)
                            {
                                i++;
                                // Only header fields containing ## contribute a name, taken as the
                                // trimmed text before the first ##; a field without it adds
                                // nothing, so types can be shorter than the header.
                                foreach (string field in line.Split(','))
                                {
                                    int q = field.IndexOf("##");
                                    if (q >= 0)
                                    {
                                        try
                                        {
                                            string s = field.Substring(0, q).Trim();
                                            types.Add(s);
                                        }
                                        catch (Exception ex) { }
                                    }
                                }
                            }
                            else
                            {
                                // Each data row yields a fresh shape carrying its family file
                                // path, the fixed struct type and a type read from the text file
                                // path.
                                SteelShape _SteelShape = new SteelShape();
                                _SteelShape.RevitRFAFilePath = prfafile;
                                _SteelShape._StructType = structtype;                                
                                SetShape(tmppath, ref _SteelShape);
                                try
                                {
                                    // Split always returns at least one element, so column 0
                                    // always exists. A blank line therefore still produces a shape
                                    // with an empty name, and a header-only file produces none.
                                    string[] sLineAll = line.Split(',');
                                    SetSteelData(ref _SteelShape, types, sLineAll);

                                    _SteelShape.ShapeName = sLineAll[0];
                                    _SteelShapes.Add(_SteelShape);
                                }
                                catch (Exception ex) { }
                            }
                        }
                        // Stop at the first matching text file so each family is paired and parsed
                        // once.
                        break;
                    }
                }                                
            }

            // Each shape goes into the one list for its type; a shape whose type is none of these
            // fifteen stays only in _SteelShapes.
            foreach (SteelShape _SteelShape in _SteelShapes)
            {                
                if (_SteelShape._SteelShapeType == SteelShapeType.W)                
                    _SteelShapeGroup._WShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.WT)            
                    _SteelShapeGroup._WTShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.ST)                
                    _SteelShapeGroup._STShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.S)             
                    _SteelShapeGroup._SShapes.Add(_SteelShape);
                else if (_SteelShape._SteelShapeType == SteelShapeType.PIPE)
                    _SteelShapeGroup._PIPEShapes.Add(_SteelShape);
                else if (_SteelShape._SteelShapeType == SteelShapeType.MT)             
                    _SteelShapeGroup._MTShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.MC)            
                    _SteelShapeGroup._MCShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.M)            
                    _SteelShapeGroup._MShapes.Add(_SteelShape);
                else if (_SteelShape._SteelShapeType == SteelShapeType.LU)             
                    _SteelShapeGroup._LUShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.L)                
                    _SteelShapeGroup._LShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.HSSSQUARE)             
                    _SteelShapeGroup._HSSSQUAREShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.HSSROUND)             
                    _SteelShapeGroup._HSSROUNDShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.HSSREC)                
                    _SteelShapeGroup._HSSRECShapes.Add(_SteelShape);                
                else if (_SteelShape._SteelShapeType == SteelShapeType.HP)             
                    _SteelShapeGroup._HPShapes.Add(_SteelShape);
                else if (_SteelShape._SteelShapeType == SteelShapeType.C)
                    _SteelShapeGroup._CShapes.Add(_SteelShape);
                
            }                     
        }

    }
}
