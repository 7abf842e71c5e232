/*
 * Public-field record tying a name, descriptions, category and line number to a drawing entity.
 * EID stays ObjectId.Null until an entity is linked.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace FenveLor.Models
{
    public class EntityData
    {
        public string Name = "";
        public string LongDescription = "";
        public string Category = "";
        public string LineNumber = "";
        public ObjectId EID = ObjectId.Null;
    }
}
