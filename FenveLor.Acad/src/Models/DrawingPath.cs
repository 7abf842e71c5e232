/*
 * Pairs a drawing's file path with a display name; both start as empty strings.
 */
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    public class DrawingPath
    {
        public string Path { get; set; } = "";
        public string Name { get; set; } = "";

    }
}
