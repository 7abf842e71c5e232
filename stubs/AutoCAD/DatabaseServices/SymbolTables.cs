// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): symbol tables (blocks, layers, registered apps...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Wrapper("AcDbSymbolTable")]
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        private readonly List<ObjectId> _records = new List<ObjectId>();

        private IEnumerable<ObjectId> Live => _records.Where(id => !id.IsEffectivelyErased);

        public ObjectId this[string key]
        {
            get
            {
                var id = Live.FirstOrDefault(r => string.Equals(((SymbolTableRecord)r.Object).Name, key, StringComparison.OrdinalIgnoreCase));
                if (id.IsNull) throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
                return id;
            }
        }

        public bool Has(string key) => Live.Any(r => string.Equals(((SymbolTableRecord)r.Object).Name, key, StringComparison.OrdinalIgnoreCase));
        public bool Has(ObjectId id) => Live.Contains(id);

        public ObjectId Add(SymbolTableRecord value)
        {
            if (Has(value.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, value.Name);
            var id = Database.AddObject(value, ObjectId);
            _records.Add(id);
            return id;
        }

        internal ObjectId AddRecord(SymbolTableRecord value) => Add(value);

        public IEnumerator GetEnumerator() => Live.ToList().GetEnumerator();
        public SymbolTableEnumerator GetEnumerator(bool includingErased) => new SymbolTableEnumerator(includingErased ? _records : Live.ToList());
    }

    public class SymbolTableEnumerator : IEnumerator
    {
        private readonly IEnumerator<ObjectId> _e;
        internal SymbolTableEnumerator(IEnumerable<ObjectId> ids) { _e = ids.ToList().GetEnumerator(); }
        public ObjectId Current => _e.Current;
        object IEnumerator.Current => _e.Current;
        public bool MoveNext() => _e.MoveNext();
        public void Reset() => _e.Reset();
    }

    [Wrapper("AcDbSymbolTableRecord")]
    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
        public bool IsDependent => Name.Contains("|");
        /// <summary>
        /// Always true in this stub; AutoCAD reports false for records of an unresolved external
        /// reference.
        /// </summary>
        public bool IsResolved => true;
    }

    [Wrapper("AcDbBlockTable")] public class BlockTable : SymbolTable { }
    [Wrapper("AcDbLayerTable")] public class LayerTable : SymbolTable { }
    [Wrapper("AcDbRegAppTable")] public class RegAppTable : SymbolTable { }
    [Wrapper("AcDbLinetypeTable")] public class LinetypeTable : SymbolTable { }
    [Wrapper("AcDbTextStyleTable")] public class TextStyleTable : SymbolTable { }
    [Wrapper("AcDbUCSTable")] public class UcsTable : SymbolTable { }

    [Wrapper("AcDbRegAppTableRecord")] public class RegAppTableRecord : SymbolTableRecord { }
    [Wrapper("AcDbLinetypeTableRecord")] public class LinetypeTableRecord : SymbolTableRecord { public string AsciiDescription { get; set; } }
    [Wrapper("AcDbTextStyleTableRecord")] public class TextStyleTableRecord : SymbolTableRecord { public string FileName { get; set; } public double TextSize { get; set; } }
    [Wrapper("AcDbLayerTableRecord")]
    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsHidden { get; set; }
        public bool IsPlottable { get; set; } = true;
        public ObjectId LinetypeObjectId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.LineWeight025;
        public Transparency Transparency { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Always true in this stub; AutoCAD gives a meaningful value only after
        /// LayerTable.GenerateUsageData.
        /// </summary>
        public bool IsUsed => true;
    }

    [Wrapper("AcDbBlockTableRecord")]
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        private readonly List<ObjectId> _entities = new List<ObjectId>();

        public Point3d Origin { get; set; }
        public bool IsLayout => Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => Name.StartsWith("*") && !IsLayout;
        public bool IsFromExternalReference { get; set; }
        // Stand-in addition: the drawing an external reference block points to (null while unresolved).
        public Database XrefDatabase { get; set; }
        public bool IsFromOverlayReference => false;
        public bool HasAttributeDefinitions => _entities.Any(id => id.Object is AttributeDefinition);
        public bool IsDynamicBlock { get; set; }
        public string PathName { get; set; } = "";
        public string Comments { get; set; } = "";
        public ObjectId LayoutId { get; set; }
        public bool Explodable { get; set; } = true;

        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Block not in a drawing");
            var id = Database.AddObject(entity, ObjectId);
            entity.OwnerId = ObjectId;
            if (entity.LayerId.IsNull && !Database.Clayer.IsNull) entity.LayerId = Database.Clayer;
            _entities.Add(id);
            return id;
        }

        internal void Remove(ObjectId id) => _entities.Remove(id);

        public IEnumerator GetEnumerator() => _entities.Where(id => !id.IsEffectivelyErased).ToList().GetEnumerator();
        public BlockTableRecordEnumerator GetEnumerator(bool includingErased) => new BlockTableRecordEnumerator(includingErased ? _entities : _entities.Where(id => !id.IsEffectivelyErased));

        /// <summary>
        /// Both flags are ignored, so only references that insert this block directly are returned.
        /// AutoCAD, with directOnly false, also counts nested references.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var ids = new ObjectIdCollection();
            foreach (var id in Database.GetAllObjectIds())
                if (id.Object is BlockReference br && !br.IsErased && br.BlockTableRecord == ObjectId) ids.Add(id);
            return ids;
        }

        public ObjectIdCollection GetAnonymousBlockIds()
        {
            var ids = new ObjectIdCollection();
            foreach (var id in Database.GetAllObjectIds())
                if (id.Object is BlockTableRecord b && b.IsAnonymous && b.DynamicBlockTableRecordOf == ObjectId) ids.Add(id);
            return ids;
        }

        internal ObjectId DynamicBlockTableRecordOf { get; set; }
    }

    public class BlockTableRecordEnumerator : SymbolTableEnumerator
    {
        internal BlockTableRecordEnumerator(IEnumerable<ObjectId> ids) : base(ids) { }
    }
}
