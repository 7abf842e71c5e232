using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveLor.Models
{
    /// <summary>
    /// Checks the elements of a family document being edited.
    /// </summary>
    public class FamilyInstanceCreator
    {
        private readonly UIApplication m_app;

        public FamilyInstanceCreator(UIApplication app)
        {
            m_app = app;
        }

        /// <summary>
        /// True when the element is a family instance placed from a symbol.
        /// </summary>
        public bool CheckSelectedElement(Element el)
        {
            FamilyInstance fi = el as FamilyInstance;
            return fi != null && fi.Symbol != null;
        }
    }
}
