using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using FenveLor.HelperClasses;

namespace FenveLor.HelperClasses
{
}
