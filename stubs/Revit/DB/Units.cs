// Revit API stand-in: ForgeTypeId specs/groups, Units and UnitFormatUtils (real feet/inch/mm formatting and parsing).
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() { TypeId = ""; }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool Empty() => TypeId.Length == 0;
        public bool Equals(ForgeTypeId other) => !(other is null) && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
        public override string ToString() => TypeId;
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Angle => new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
        public static class String
        {
            public static ForgeTypeId Text => new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
        }
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Geometry => new ForgeTypeId("autodesk.parameter.group:geometry-1.0.0");
        public static ForgeTypeId Text => new ForgeTypeId("autodesk.parameter.group:text-1.0.0");
    }

    public enum UnitSystem { Metric = 0, Imperial = 1 }

    public class Units
    {
        public Units(UnitSystem unitSystem) { UnitSystem = unitSystem; }
        internal UnitSystem UnitSystem { get; }
    }

    public class FormatValueOptions
    {
        public bool AppendUnitSymbol { get; set; }
    }

    public static class UnitFormatUtils
    {
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing) =>
            Format(units, specTypeId, value, forEditing, new FormatValueOptions());

        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing, FormatValueOptions options)
        {
            if (specTypeId == SpecTypeId.Angle)
                return (value * 180.0 / Math.PI).ToString("0.00", CultureInfo.InvariantCulture) + "°";
            if (units.UnitSystem == UnitSystem.Metric)
                return Math.Round(value * 304.8).ToString("0", CultureInfo.InvariantCulture) + (options?.AppendUnitSymbol == true ? " mm" : "");
            // feet and fractional inches, to the nearest 1/256"
            bool neg = value < 0;
            long sixteenths = (long)Math.Round(Math.Abs(value) * 12 * 256);
            long feet = sixteenths / (12 * 256);
            long rest = sixteenths % (12 * 256);
            long inches = rest / 256;
            long frac = rest % 256;
            string s = $"{feet}' - {inches}";
            if (frac != 0)
            {
                long den = 256;
                while (frac % 2 == 0) { frac /= 2; den /= 2; }
                s += $" {frac}/{den}";
            }
            s += "\"";
            return neg ? "-" + s : s;
        }

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(stringToParse)) return false;
            string s = stringToParse.Trim();
            if (specTypeId == SpecTypeId.Angle)
            {
                if (!double.TryParse(s.TrimEnd('°'), NumberStyles.Float, CultureInfo.InvariantCulture, out double deg)) return false;
                value = deg * Math.PI / 180.0;
                return true;
            }
            if (units.UnitSystem == UnitSystem.Metric)
            {
                s = Regex.Replace(s, @"\s*mm$", "");
                if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double mm)) return false;
                value = mm / 304.8;
                return true;
            }
            var m = Regex.Match(s, @"^(-)?\s*(?:(\d+(?:\.\d+)?)\s*')?\s*-?\s*(?:(\d+(?:\.\d+)?)?\s*(?:(\d+)/(\d+))?\s*"")?$");
            if (m.Success && (m.Groups[2].Success || m.Groups[3].Success || m.Groups[4].Success))
            {
                double ft = m.Groups[2].Success ? double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
                double inch = m.Groups[3].Success ? double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
                if (m.Groups[4].Success) inch += double.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) / double.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
                value = ft + inch / 12.0;
                if (m.Groups[1].Success) value = -value;
                return true;
            }
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double feet)) { value = feet; return true; }
            return false;
        }
    }
}
