/*
 * XML serialization shapes: a Categories root holds repeated PaletteCategory elements, each with a
 * name, an image string and an SCItems element. Name and Image stay empty when their elements are
 * absent.
 */
using FenveLor.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace FenveLor.HelperClasses
{
    public class Categories
    {
        [XmlElement("PaletteCategory")]
        public List<SCPaletteCategory> PaletteCategory { get; set; }
    }

    public class SCPaletteCategory
    {
        [XmlElement("Name")]
        public string Name { get; set; } = "";
        [XmlElement("Image")]
        public string Image { get; set; } = "";
        [XmlElement("Items")]
        public SCItems Items { get; set; }
    }
}
