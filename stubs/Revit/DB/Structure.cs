// Revit API stand-in: Autodesk.Revit.DB.Structure, StructuralSections, Architecture, Electrical and Macros types the plug-in names.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }
    public enum StructuralMaterialType { Undefined = 0, Steel = 1, Concrete = 2, Wood = 3, Other = 4, PrecastConcrete = 5, Generic = 6, Aluminum = 7 }

    public class WallFoundation : Element
    {
        private WallFoundation(Document doc, ElementId typeId, ElementId wallId) : base(doc, BuiltInCategory.OST_StructuralFoundation) { SetTypeId(typeId); WallId = wallId; }
        public ElementId WallId { get; }
        public static WallFoundation Create(Document document, ElementId typeId, ElementId wallId)
        {
            if (!(document.GetElement(wallId) is Wall)) throw new Exceptions.ArgumentException("The wall is not valid.");
            return new WallFoundation(document, typeId, wallId);
        }
    }

    public class StructuralConnectionHandlerType : ElementType
    {
        internal StructuralConnectionHandlerType(Document doc, string name) : base(doc, BuiltInCategory.OST_StructConnections) { Name = name; }
    }

    public class StructuralConnectionHandler : Element
    {
        private StructuralConnectionHandler(Document doc, IList<ElementId> ids, ElementId typeId) : base(doc, BuiltInCategory.OST_StructConnections) { _ids = ids.ToList(); SetTypeId(typeId); }
        private readonly List<ElementId> _ids;
        public IList<ElementId> GetConnectedElementIds() => _ids.ToList();
        public static StructuralConnectionHandler Create(Document doc, IList<ElementId> idsToConnect, ElementId typeId) => new StructuralConnectionHandler(doc, idsToConnect, typeId);
    }

    public class RebarShape : ElementType { internal RebarShape(Document doc) : base(doc, BuiltInCategory.OST_RebarShape) { } }
    public class RebarBarType : ElementType { internal RebarBarType(Document doc) : base(doc, BuiltInCategory.OST_Rebar) { } }
    public class RebarHookType : ElementType { internal RebarHookType(Document doc) : base(doc, BuiltInCategory.OST_Rebar) { } }
}

namespace Autodesk.Revit.DB.Structure.StructuralSections
{
    public enum StructuralSectionShape { NotDefined = 0, IWideFlange = 1, RectangleHSS = 11, PipeStandard = 13, RectangleParameterized = 31 }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>
    /// Stairs and StairsType declare no members here, unlike Revit's classes, which expose runs,
    /// landings, risers and heights.
    /// </summary>
    public class Stairs : Element { }
    public class StairsType : ElementType { }
}

namespace Autodesk.Revit.DB.Electrical
{
    // imported by the plug-in, nothing from it is called
    public class Wire : Element { }
}

namespace Autodesk.Revit.DB.Macros
{
    // imported by the plug-in, nothing from it is called
    public class MacroManager { }
}
