using System.Collections.Generic;

namespace FenveLor.Models
{
    /// <summary>
    /// One family type and its parameter values, as read from a family file.
    /// </summary>
    public class FamilyParametrs
    {
        public string FamilyName { get; set; } = "";
        public List<ParmValue> ParmValues { get; set; } = new List<ParmValue>();
        /// <summary>
        /// Values read from the type's "Pile Type" element.
        /// </summary>
        public List<ParmValue> ParmPilesValues { get; set; } = new List<ParmValue>();
    }

    public class ParmValue
    {
        public string Definition { get; set; } = "";
        public double Value { get; set; }
        public string Units { get; set; } = "";
    }
}
