// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): the drawing file. SaveAs writes every object of the drawing with all its values (XML, not a DWG); ReadDwgFile reads such a file back under new ids.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        private const BindingFlags OwnFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly Dictionary<string, Tuple<Func<ObjectId, object>, Action<ObjectId, object>>> Outside = new Dictionary<string, Tuple<Func<ObjectId, object>, Action<ObjectId, object>>>();

        // Stand-in addition: what another module keeps about a drawing's objects outside the drawing (Plant 3D's data-link rows).
        // SaveAs writes what save gives for each object (null: nothing); ReadDwgFile hands it to read with the object's new id.
        public static void KeepOutsideData(string name, Func<ObjectId, object> save, Action<ObjectId, object> read)
        {
            lock (Outside) Outside[name] = Tuple.Create(save, read);
        }

        // Members of the open database that the file does not carry.
        private static bool NotInFile(FieldInfo f) => f.Name == nameof(_ids) || f.FieldType == typeof(TransactionManager) || f.Name == "<Filename>k__BackingField";

        private void WriteFile(string fileName, DwgVersion version)
        {
            // Erased objects are left out, and reading the file back gives each object a new
            // handle, unlike a DWG, where handles persist across save and open.
            var saved = _ids.Where(id => id.Object != null && !id.Object.IsErased).ToList();
            var w = new FileWriter(this, new HashSet<ObjectId>(saved));
            // The version is only recorded as an attribute, and the content is the same for every
            // version, unlike AutoCAD, which writes the chosen DWG format.
            var root = new XElement("StandInDrawing", new XAttribute("version", version));
            var db = new XElement("db");
            w.Fields(this, db, NotInFile);
            root.Add(db);
            List<KeyValuePair<string, Tuple<Func<ObjectId, object>, Action<ObjectId, object>>>> outside;
            lock (Outside) outside = Outside.ToList();
            foreach (var id in saved)
            {
                var e = new XElement("o", new XAttribute("h", id.Handle.Value), new XAttribute("t", id.Object.GetType().AssemblyQualifiedName));
                w.Fields(id.Object, e, null);
                foreach (var kv in outside)
                {
                    var x = w.Value("x", kv.Value.Item1(id));
                    if (x != null) { x.Add(new XAttribute("n", kv.Key), new XAttribute("m", kv.Value.Item1.Method.DeclaringType.AssemblyQualifiedName)); e.Add(x); }
                }
                root.Add(e);
            }
            root.Save(fileName);
        }

        private void ReadFile(string fileName)
        {
            XElement root;
            try { root = XElement.Load(fileName); }
            catch (XmlException) { throw new Runtime.Exception(ErrorStatus.InvalidDwgVersion, fileName); }
            // Any file other than this stub's XML, a real DWG included, fails with
            // InvalidDwgVersion.
            if (root.Name != "StandInDrawing") throw new Runtime.Exception(ErrorStatus.InvalidDwgVersion, fileName);

            // The database keeps its own tables, which take the file's records; every other object it held makes way.
            var tables = new[] { BlockTableId, LayerTableId, RegAppTableId, LinetypeTableId, TextStyleTableId, UcsTableId };
            lock (ObjectId.Registry) foreach (var id in _ids) if (!tables.Contains(id)) ObjectId.Registry.Remove(id.Handle.Value);
            _ids.Clear();
            var r = new FileReader(this);
            var objects = root.Elements("o").ToList();
            foreach (var e in objects)
            {
                var type = r.TypeOf(e);
                var id = tables.FirstOrDefault(t => t.Object.GetType() == type);
                if (id.IsNull)
                {
                    var o = (DBObject)FormatterServices.GetUninitializedObject(type);
                    lock (ObjectId.Registry) { id = new ObjectId(++_nextHandle); ObjectId.Registry[id.Handle.Value] = o; }
                }
                r.Ids[long.Parse(e.Attribute("h").Value, Inv)] = id;
                _ids.Add(id);
            }
            foreach (var t in tables) if (!_ids.Contains(t)) _ids.Add(t);
            r.Fill(this, root.Element("db"), NotInFile);
            var outside = new List<Tuple<ObjectId, XElement, object>>();
            foreach (var e in objects)
            {
                var id = r.Ids[long.Parse(e.Attribute("h").Value, Inv)];
                r.Fill(id.Object, e, null);
                foreach (var x in e.Elements("x")) outside.Add(Tuple.Create(id, x, r.Read(x)));
            }
            foreach (var x in outside)
            {
                // The module that keeps the data registers when its class is first used.
                RuntimeHelpers.RunClassConstructor(r.TypeOf(x.Item2, "m").TypeHandle);
                Tuple<Func<ObjectId, object>, Action<ObjectId, object>> keep;
                lock (Outside) Outside.TryGetValue(x.Item2.Attribute("n").Value, out keep);
                keep?.Item2(x.Item1, x.Item3);
            }
        }

        // Fields are named by their declaring class, so a base class field and a derived one of the same name stay apart.
        private static IEnumerable<KeyValuePair<string, FieldInfo>> FieldsOf(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(OwnFields)) yield return new KeyValuePair<string, FieldInfo>(t.Name + "." + f.Name, f);
        }

        private static bool IsScalar(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

        // Dictionaries and sets are written as their entries, since their layout hangs on the keys' hash codes.
        private static bool IsHashed(Type t) => t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>));

        private sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        private sealed class FileWriter
        {
            private readonly Database _db;
            private readonly HashSet<ObjectId> _saved;
            private readonly Dictionary<object, int> _seen = new Dictionary<object, int>(new ByReference());

            internal FileWriter(Database db, HashSet<ObjectId> saved) { _db = db; _saved = saved; }

            internal void Fields(object v, XElement e, Func<FieldInfo, bool> skip)
            {
                foreach (var kv in FieldsOf(v.GetType()))
                {
                    if (skip != null && skip(kv.Value)) continue;
                    var x = Value("f", kv.Value.GetValue(v));
                    if (x != null) { x.Add(new XAttribute("n", kv.Key)); e.Add(x); }
                }
            }

            // The element for one value; null for nothing to write (null, delegates, types, another drawing).
            internal XElement Value(string tag, object v)
            {
                if (v == null || v is Delegate || v is Type || v is MemberInfo) return null;
                var e = new XElement(tag);
                // An id of an object that is not saved, such as one erased or one in another
                // drawing, is written as 0 and comes back as ObjectId.Null.
                if (v is ObjectId id) { e.Add(new XAttribute("id", _saved.Contains(id) ? id.Handle.Value : 0)); return e; }
                if (v is Database d) { if (d != _db) return null; e.Add(new XAttribute("db", 1)); return e; }
                if (v is DBObject o && o.Database == _db && _saved.Contains(o.ObjectId)) { e.Add(new XAttribute("ref", o.ObjectId.Handle.Value)); return e; }
                var t = v.GetType();
                if (!IsScalar(t) && !t.IsValueType)
                {
                    if (_seen.TryGetValue(v, out int k)) { e.Add(new XAttribute("same", k)); return e; }
                    e.Add(new XAttribute("key", _seen[v] = _seen.Count));
                }
                e.Add(new XAttribute("t", t.AssemblyQualifiedName));
                if (IsScalar(t)) e.Add(new XAttribute("s", Scalar(v)));
                else if (v is Array a) foreach (var item in a) e.Add(Value("i", item) ?? new XElement("i"));
                else if (IsHashed(t))
                {
                    e.Add(Value("c", t.GetProperty("Comparer").GetValue(v)));
                    if (v is IDictionary dict) foreach (DictionaryEntry de in dict) e.Add(Value("k", de.Key), Value("i", de.Value) ?? new XElement("i"));
                    else foreach (var item in (IEnumerable)v) e.Add(Value("i", item) ?? new XElement("i"));
                }
                else Fields(v, e, null);
                return e;
            }

            private static string Scalar(object v)
            {
                if (v is double dv) return dv.ToString("R", Inv);
                if (v is float fv) return fv.ToString("R", Inv);
                if (v is char c) return ((int)c).ToString(Inv);
                if (v is IntPtr p) return p.ToInt64().ToString(Inv);
                if (v is UIntPtr u) return u.ToUInt64().ToString(Inv);
                if (v is Enum) return Convert.ToString(Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()), Inv), Inv);
                return Convert.ToString(v, Inv);
            }
        }

        private sealed class FileReader
        {
            private readonly Database _db;
            private readonly Dictionary<int, object> _seen = new Dictionary<int, object>();
            private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
            internal readonly Dictionary<long, ObjectId> Ids = new Dictionary<long, ObjectId>();

            internal FileReader(Database db) { _db = db; }

            internal Type TypeOf(XElement e, string attribute = "t")
            {
                var name = e.Attribute(attribute).Value;
                if (!_types.TryGetValue(name, out var t))
                    _types[name] = t = Type.GetType(name, an => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == an.Name) ?? Assembly.Load(an), null, true);
                return t;
            }

            internal void Fill(object o, XElement e, Func<FieldInfo, bool> skip)
            {
                if (e == null) return;
                var fields = FieldsOf(o.GetType()).ToDictionary(kv => kv.Key, kv => kv.Value);
                foreach (var x in e.Elements("f"))
                    if (fields.TryGetValue(x.Attribute("n").Value, out var f) && (skip == null || !skip(f))) f.SetValue(o, Read(x));
            }

            internal object Read(XElement e)
            {
                if (e == null) return null;
                var a = e.Attribute("id");
                if (a != null) return Ids.TryGetValue(long.Parse(a.Value, Inv), out var id) ? id : ObjectId.Null;
                if (e.Attribute("db") != null) return _db;
                if ((a = e.Attribute("ref")) != null) return Ids.TryGetValue(long.Parse(a.Value, Inv), out var rid) ? rid.Object : null;
                if ((a = e.Attribute("same")) != null) return _seen[int.Parse(a.Value, Inv)];
                if (e.Attribute("t") == null) return null;
                var t = TypeOf(e);
                if ((a = e.Attribute("s")) != null) return Scalar(a.Value, t);
                object v;
                if (t.IsArray)
                {
                    var items = e.Elements("i").ToList();
                    var arr = Array.CreateInstance(t.GetElementType(), items.Count);
                    Remember(e, arr);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(Read(items[i]), i);
                    return arr;
                }
                if (IsHashed(t))
                {
                    v = Activator.CreateInstance(t, Read(e.Element("c")));
                    Remember(e, v);
                    var keys = e.Elements("k").ToList();
                    var items = e.Elements("i").ToList();
                    if (v is IDictionary dict) for (int i = 0; i < keys.Count; i++) dict.Add(Read(keys[i]), Read(items[i]));
                    else foreach (var item in items) t.GetMethod("Add").Invoke(v, new[] { Read(item) });
                    return v;
                }
                v = FormatterServices.GetUninitializedObject(t);
                Remember(e, v);
                Fill(v, e, null);
                return v;
            }

            private void Remember(XElement e, object v)
            {
                var k = e.Attribute("key");
                if (k != null) _seen[int.Parse(k.Value, Inv)] = v;
            }

            private static object Scalar(string s, Type t)
            {
                if (t == typeof(string)) return s;
                if (t == typeof(char)) return (char)int.Parse(s, Inv);
                if (t == typeof(IntPtr)) return new IntPtr(long.Parse(s, Inv));
                if (t == typeof(UIntPtr)) return new UIntPtr(ulong.Parse(s, Inv));
                if (t.IsEnum) return Enum.ToObject(t, Convert.ChangeType(s, Enum.GetUnderlyingType(t), Inv));
                return Convert.ChangeType(s, t, Inv);
            }
        }
    }
}
