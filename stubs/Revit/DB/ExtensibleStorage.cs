// Revit API stand-in: Extensible Storage (Schema, SchemaBuilder, Field, Entity) with real per-element storage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registry = new Dictionary<Guid, Schema>();
        internal readonly List<Field> FieldList = new List<Field>();

        internal Schema(Guid guid, string name) { GUID = guid; SchemaName = name; }

        public Guid GUID { get; }
        public string SchemaName { get; }
        public bool IsValidObject => true;

        public static Schema Lookup(Guid guid) => Registry.TryGetValue(guid, out var s) ? s : null;
        internal static void Register(Schema s)
        {
            if (Registry.ContainsKey(s.GUID)) throw new Exceptions.ArgumentException("A Schema with this GUID already exists.");
            Registry[s.GUID] = s;
        }

        public Field GetField(string fieldName) => FieldList.FirstOrDefault(f => f.FieldName == fieldName);
    }

    public enum ContainerType { Simple = 0, Array = 1, Map = 2 }

    public class Field
    {
        internal Field(Schema schema, string name, Type valueType, ContainerType container, Type keyType = null)
        { Schema = schema; FieldName = name; ValueType = valueType; ContainerType = container; KeyType = keyType; }
        public Schema Schema { get; }
        public string FieldName { get; }
        public Type ValueType { get; }
        public Type KeyType { get; }
        public ContainerType ContainerType { get; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string name, Type valueType, ContainerType c, Type keyType) { Name = name; ValueType = valueType; Container = c; KeyType = keyType; }
        internal string Name; internal Type ValueType; internal ContainerType Container; internal Type KeyType;
    }

    public class SchemaBuilder
    {
        private readonly Guid _guid;
        private string _name = "";
        private readonly List<FieldBuilder> _fields = new List<FieldBuilder>();

        public SchemaBuilder(Guid guid) { _guid = guid; }
        public SchemaBuilder SetSchemaName(string schemaName) { _name = schemaName; return this; }
        public bool AcceptableName(string name) => !string.IsNullOrEmpty(name) && (char.IsLetter(name[0]) || name[0] == '_') && name.All(ch => char.IsLetterOrDigit(ch) || ch == '_');

        private FieldBuilder Add(string name, Type t, ContainerType c, Type key = null)
        {
            if (!AcceptableName(name)) throw new Exceptions.ArgumentException("The field name is not acceptable.");
            if (_fields.Any(f => f.Name == name)) throw new Exceptions.ArgumentException("A field with this name already exists.");
            var fb = new FieldBuilder(name, t, c, key);
            _fields.Add(fb);
            return fb;
        }
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => Add(fieldName, fieldType, ContainerType.Simple);

        public Schema Finish()
        {
            if (!AcceptableName(_name)) throw new Exceptions.ArgumentException("The schema name is not acceptable.");
            var s = new Schema(_guid, _name);
            foreach (var f in _fields) s.FieldList.Add(new Field(s, f.Name, f.ValueType, f.Container, f.KeyType));
            Schema.Register(s);
            return s;
        }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Guid schemaGUID) { Schema = Schema.Lookup(schemaGUID) ?? throw new Exceptions.ArgumentException("The schema does not exist."); }
        public Entity(Entity other) { Schema = other.Schema; foreach (var kv in other._values) _values[kv.Key] = kv.Value; }

        public Schema Schema { get; }
        public bool IsValid() => Schema != null;
        public bool IsValidObject => true;

        private Field FieldOf(string name)
        {
            if (Schema == null) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            return Schema.GetField(name) ?? throw new Exceptions.ArgumentException("The field '" + name + "' does not exist in the schema.");
        }

        private static void Check<T>(Field f)
        {
            Type want = f.ContainerType == ContainerType.Simple ? f.ValueType :
                        f.ContainerType == ContainerType.Array ? typeof(IList<>).MakeGenericType(f.ValueType) :
                        typeof(IDictionary<,>).MakeGenericType(f.KeyType, f.ValueType);
            if (typeof(T) != want) throw new Exceptions.InvalidOperationException("The field's type does not match " + typeof(T).Name + ".");
        }

        public T Get<T>(string fieldName) => Get<T>(FieldOf(fieldName));
        public T Get<T>(string fieldName, ForgeTypeId unitTypeId) => Get<T>(FieldOf(fieldName));
        public T Get<T>(Field field, ForgeTypeId unitTypeId) => Get<T>(field);
        public T Get<T>(Field field)
        {
            Check<T>(field);
            if (_values.TryGetValue(field.FieldName, out var v)) return (T)v;
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T) == typeof(Guid)) return (T)(object)Guid.Empty;
            if (typeof(T) == typeof(ElementId)) return (T)(object)ElementId.InvalidElementId;
            if (typeof(T) == typeof(XYZ)) return (T)(object)XYZ.Zero;
            if (field.ContainerType == ContainerType.Array) return (T)Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType));
            if (field.ContainerType == ContainerType.Map) return (T)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(field.KeyType, field.ValueType));
            return default(T);
        }

        public void Set<T>(string fieldName, T value) => Set(FieldOf(fieldName), value);
        public void Set<T>(string fieldName, T value, ForgeTypeId unitTypeId) => Set(FieldOf(fieldName), value);
        public void Set<T>(Field field, T value, ForgeTypeId unitTypeId) => Set(field, value);
        public void Set<T>(Field field, T value)
        {
            Check<T>(field);
            if (value == null) throw new Exceptions.ArgumentException("The value is null.");
            _values[field.FieldName] = value;
        }

    }
}
