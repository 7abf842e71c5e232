/*
 * Converts lengths from the unit stored in the saved global state into feet and rounds them to
 * two, three or four decimals; LinkoMaterialData groups a named list of materials for
 * serialization.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace FenveLor.HelperClasses
{
    public static class LK7
    {
        /// <summary>
        /// Divides by the length of one foot in the current unit, so 3.048 in Meter gives 10; a
        /// unit not listed here returns d unchanged.
        /// </summary>
        public static double ConvertLunitsToFeet(double d)
        {
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
            {
                d = d / 0.3048;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter) //cm to feet
            {
                d = d / 30.48;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
            {
                d = d / 304.8;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
            {
                d = d / 12;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                d = d / 1;
            }
            return d;
        }
        /// <summary>
        /// Rounds only, with no unit conversion; Math.Round defaults to rounding halves to even, so
        /// 0.125 gives 0.12.
        /// </summary>
        public static double ToDoubleVec(double d)
        {
            return System.Math.Round(d, 2);
        }
        public static double ToDouble2(double d)
        {
            // Conversion happens before rounding, so the decimals kept are decimals of feet.
            d = ConvertLunitsToFeet(d);
            return System.Math.Round(d, 2);
        }
        public static double ToDouble3(double d)
        {
            d = ConvertLunitsToFeet(d);
            return System.Math.Round(d, 3);
        }
        public static double ToDouble4(double d)
        {
            d = ConvertLunitsToFeet(d);
            return System.Math.Round(d, 4);
        }
    }

    [Serializable]
    public class LinkoMaterialData
    {
        public string Name = "";
        public List<FenveLor.Models.LINKo7PLANTMaterial> Materials = new List<Models.LINKo7PLANTMaterial>();
    }
}
