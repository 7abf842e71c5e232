// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime): distance text conversion and the system variable list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Autodesk.AutoCAD.Runtime
{
    public enum DistanceUnitFormat { Current = -1, Scientific = 1, Decimal = 2, Engineering = 3, Architectural = 4, Fractional = 5 }

    public static class Converter
    {
        private static DistanceUnitFormat Resolve(DistanceUnitFormat f) =>
            f != DistanceUnitFormat.Current ? f : (DistanceUnitFormat)Convert.ToInt32(ApplicationServices.Core.Application.GetSystemVariable("LUNITS"));

        public static double StringToDistance(string value) => StringToDistance(value, DistanceUnitFormat.Current);

        // Reads decimal text ("12.5"), or feet and inches with fractions ("10'-6 1/2\"", "6 1/2", "1'").
        public static double StringToDistance(string value, DistanceUnitFormat unitType)
        {
            // unitType is never read. Text is parsed the same way for every format: first as an
            // invariant-culture number, then as feet and inches. AutoCAD instead parses by the
            // given or current unit format.
            var s = (value ?? "").Trim();
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            var m = Regex.Match(s, "^(?:(?<ft>-?\\d+(?:\\.\\d+)?)')?\\s*-?\\s*(?:(?<in>\\d+(?:\\.\\d+)?)(?:\\s+|-)?)?(?:(?<num>\\d+)/(?<den>\\d+))?\\s*\"?$");
            if (!m.Success || s.Length == 0) throw new Exception(ErrorStatus.InvalidInput, "Not a distance: " + value);
            double r = 0;
            if (m.Groups["ft"].Success) r += 12 * double.Parse(m.Groups["ft"].Value, CultureInfo.InvariantCulture);
            if (m.Groups["in"].Success) r += double.Parse(m.Groups["in"].Value, CultureInfo.InvariantCulture);
            if (m.Groups["num"].Success) r += double.Parse(m.Groups["num"].Value, CultureInfo.InvariantCulture) / double.Parse(m.Groups["den"].Value, CultureInfo.InvariantCulture);
            return r;
        }

        public static string DistanceToString(double value) =>
            DistanceToString(value, DistanceUnitFormat.Current, Convert.ToInt32(ApplicationServices.Core.Application.GetSystemVariable("LUPREC")));

        // precision: decimal places, or for fractions the power of two of the smallest denominator.
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            switch (Resolve(format))
            {
                case DistanceUnitFormat.Architectural:
                {
                    var sign = value < 0 ? "-" : ""; value = Math.Abs(value);
                    int den = 1 << Math.Max(0, precision);
                    long units = (long)Math.Round(value * den);
                    long feet = units / (12 * den); long rest = units % (12 * den);
                    return sign + (feet > 0 ? feet + "'-" : "") + Fraction(rest, den) + "\"";
                }
                case DistanceUnitFormat.Fractional:
                {
                    int den = 1 << Math.Max(0, precision);
                    long units = (long)Math.Round(Math.Abs(value) * den);
                    return (value < 0 ? "-" : "") + Fraction(units, den);
                }
                case DistanceUnitFormat.Scientific:
                    return value.ToString("E" + precision, CultureInfo.InvariantCulture);
                // Engineering also lands here and prints plain decimal, whereas AutoCAD shows
                // engineering units as feet and decimal inches.
                default:
                    return value.ToString("F" + precision, CultureInfo.InvariantCulture);
            }
        }

        private static string Fraction(long units, int den)
        {
            long whole = units / den, num = units % den; long d = den;
            while (num > 0 && num % 2 == 0) { num /= 2; d /= 2; }
            return num == 0 ? whole.ToString() : (whole > 0 ? whole + " " : "") + num + "/" + d;
        }
    }

    public class Variable
    {
        internal Variable(string name) { Name = name; }
        public string Name { get; }
        public object Value => ApplicationServices.Core.Application.GetSystemVariable(Name);
    }

    public static class SystemObjects
    {
        public static IEnumerable<Variable> Variables
        {
            get { foreach (var n in ApplicationServices.Core.Application.SystemVariableNames) yield return new Variable(n); }
        }
    }
}
