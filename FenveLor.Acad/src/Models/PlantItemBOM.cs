/*
 * Value type holding an ID with property names and values. Copies of the struct share the same
 * StringCollection objects, so changes made through one copy show in the other.
 */
using System;
using System.Collections.Specialized;

namespace FenveLor.Models
{
    public struct PlantItemBOM
    {
        public Int32 ID { get; set; }
        public StringCollection PropNames { get; set; }
        public StringCollection PropValues { get; set; }
    }
}
