/*
 * Serializable material record of ID, Category, Class and Name; the strings stay null until set.
 */
using System;

namespace FenveLor.Models
{
    [Serializable]
    public class LINKo7PLANTMaterial
    {
        public int ID { get; set; }
        public string Category { get; set; }
        public string Class { get; set; }
        public string Name { get; set; }
    }
}
