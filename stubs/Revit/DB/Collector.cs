// Revit API stand-in: FilteredElementCollector and element filters, reading the document store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document _doc;
        private readonly List<Func<Element, bool>> _filters = new List<Func<Element, bool>>();
        private readonly ICollection<ElementId> _ids;

        public FilteredElementCollector(Document document) { _doc = document; }
        /// <summary>
        /// The view id is ignored: every element that is not a view, element type or family passes,
        /// where Revit keeps only the elements visible in that view.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) { _doc = document; _filters.Add(e => !(e is View) && !(e is ElementType) && !(e is Family)); }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) { _doc = document; _ids = elementIds; }

        private IEnumerable<Element> Items
        {
            get
            {
                IEnumerable<Element> src = _ids == null ? _doc.Elements : _ids.Select(id => _doc.GetElement(id)).Where(e => e != null);
                return src.Where(e => _filters.All(f => f(e))).ToList();
            }
        }

        public FilteredElementCollector OfClass(Type type) { _filters.Add(e => type.IsInstanceOfType(e)); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { _filters.Add(e => e.Category != null && e.Category.BuiltInCategory == category); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { _filters.Add(e => !(e is ElementType)); return this; }
        public FilteredElementCollector WhereElementIsViewIndependent() { _filters.Add(e => e.OwnerViewId == ElementId.InvalidElementId); return this; }
        public FilteredElementCollector WhereElementIsElementType() { _filters.Add(e => e is ElementType); return this; }

        public IList<Element> ToElements() => Items.ToList();
        public ICollection<ElementId> ToElementIds() => Items.Select(e => e.Id).ToList();
        public Element FirstElement() => Items.FirstOrDefault();
        public IEnumerator<Element> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public bool Inverted { get; protected set; }
        internal bool PassesElement(Element e) => Test(e) != Inverted;
        internal abstract bool Test(Element e);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId _cat;
        public ElementCategoryFilter(BuiltInCategory category) : this(category, false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) { _cat = new ElementId(category); Inverted = inverted; }
        public ElementCategoryFilter(ElementId categoryId) { _cat = categoryId; }
        internal override bool Test(Element e) => e.Category != null && e.Category.Id == _cat;
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;
        public ElementClassFilter(Type type) { _type = type; }
        public ElementClassFilter(Type type, bool inverted) { _type = type; Inverted = inverted; }
        internal override bool Test(Element e) => _type.IsInstanceOfType(e);
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> _f;
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { _f = new List<ElementFilter> { filter1, filter2 }; }
        public LogicalOrFilter(IList<ElementFilter> filters) { _f = filters.ToList(); }
        internal override bool Test(Element e) => _f.Any(f => f.PassesElement(e));
    }

}
