/*
 * Records a picked entity: its ObjectId, whether it is a block, a transform matrix and the drawing
 * name. Mat defaults to identity, so an untransformed entity maps coordinates unchanged.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
    
namespace FenveLor.Models
{
    public class SelectedEntity
    {
        public ObjectId Id { get; set; } = ObjectId.Null;
        public bool IsBlock { get; set; } = false;
        public Matrix3d Mat { get; set; } = Matrix3d.Identity;
        public string DrawingName { get; set; } = "";
    }
}
