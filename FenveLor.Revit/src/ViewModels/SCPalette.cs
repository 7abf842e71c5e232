/*
 * XML-serializable palette data: SCItems serializes its list as repeated PaletteItem elements.
 * Each item holds description, command, preview text and type id strings, which default to empty
 * rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenveLor.ViewModels
{
    public class SCPaletteItem
    {
        [XmlElement("Description")]
        public string Description { get; set; } = "";

        [XmlElement("Command")]
        public string Command { get; set; } = "";

        [XmlElement("PreviewText")]
        public string PreviewText { get; set; } = "";

        [XmlElement("TypeId")]
        public string TypeId { get; set; } = "";
    }

    public class SCItems
    {
        [XmlElement("PaletteItem")]
        public List<SCPaletteItem> Items { get; set; }
    }
}
