using Autodesk.AutoCAD.DatabaseServices;

namespace FenveLor.HelperClasses
{
    // The AutoCAD-bound part of Topic; the rest (HelperClasses/Topic.cs) is shared with the Revit plug-in.
    public partial class Topic
    {
        /// <summary>
        /// Starts as ObjectId.Null, which marks a topic not yet tied to a drawing object.
        /// </summary>
        public ObjectId ID = ObjectId.Null;
    }
}
