/*
 * Holds totals for count, length, volume, weight and cost as ready-formatted strings, each
 * defaulting to empty.
 */
namespace FenveLor.Models
{
    public class TotalsData
    {
        public string TotalCount { get; set; } = "";
        public string TotalLength { get; set; } = "";
        public string TotalVolume { get; set; } = "";
        public string TotalWeight { get; set; } = "";
        public string TotalCost { get; set; } = "";
    }
}
