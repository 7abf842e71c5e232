// Stand-in for the WPF assemblies at load time under Mono: the types and members the plug-ins reference, so their code compiles; every WPF member throws NotSupportedException when run.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

namespace WpfTypes
{
    /// <summary>
    /// When a WPF assembly can't be loaded, emits one of that name with a public type for each type that the loaded
    /// assemblies and those in the application folder reference from it: an interface where one implements it, an
    /// enum where a signature says value type and no member is referenced on it, else a struct where a signature
    /// says value type, else a non-sealed class; each with the members referenced on it, which throw when run.
    /// Install it before code naming such classes is compiled: Mono keeps a failed class failed.
    /// </summary>
    public static class TypeNames
    {
        private static readonly string[] WpfNames = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml" };
        private static readonly Dictionary<string, Assembly> Built = new Dictionary<string, Assembly>();
        private static bool _installed;

        public static void Install()
        {
            if (_installed) return;
            _installed = true;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string name = new AssemblyName(e.Name).Name;
                if (Array.IndexOf(WpfNames, name) < 0) return null;
                lock (Built) return Built.TryGetValue(name, out Assembly asm) ? asm : Build(name);
            };
        }

        private sealed class Info
        {
            public bool Interface, ValueType;
            public Type[] Generics = Type.EmptyTypes;
            public readonly List<(MetadataReader, MemberReference)> Members = new List<(MetadataReader, MemberReference)>();
        }

        private static Assembly Build(string name)
        {
            var p = new Provider { Target = name };
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var readers = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).Select(a => a.Location)
                .Where(f => !string.IsNullOrEmpty(f)).Concat(Directory.GetFiles(dir, "*.dll")).Concat(Directory.GetFiles(dir, "*.exe"))
                .Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase).Select(f => new PEReader(File.OpenRead(f))).ToList();
            try
            {
                foreach (PEReader pe in readers.Where(pe => pe.HasMetadata)) Scan(pe.GetMetadataReader(), p);

                // The emitted assembly has only a simple name, with no version, culture or public
                // key, unlike the strong-named WPF assemblies it stands in for.
                AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
                Built[name] = ab;
                ModuleBuilder mb = ab.DefineDynamicModule(name);
                foreach (KeyValuePair<string, Info> t in p.Infos) // sorted: an enclosing type comes before its nested ones
                {
                    int plus = t.Key.LastIndexOf('+'), tick = t.Key.LastIndexOf('`');
                    TypeAttributes attrs = plus < 0 ? TypeAttributes.Public : TypeAttributes.NestedPublic;
                    bool isEnum = t.Value.ValueType && t.Value.Members.Count == 0; // no member is ever referenced on an enum
                    if (t.Value.Interface) attrs |= TypeAttributes.Interface | TypeAttributes.Abstract;
                    else if (t.Value.ValueType) attrs |= TypeAttributes.Sealed | (isEnum ? 0 : TypeAttributes.SequentialLayout);
                    Type parent = t.Value.Interface ? null : isEnum ? typeof(Enum) : t.Value.ValueType ? typeof(ValueType) : typeof(object);
                    TypeBuilder tb = plus < 0 ? mb.DefineType(t.Key, attrs, parent)
                        : p.Builders[t.Key.Substring(0, plus)].DefineNestedType(t.Key.Substring(plus + 1), attrs, parent);
                    if (tick > plus && int.TryParse(t.Key.Substring(tick + 1), out int arity))
                        t.Value.Generics = tb.DefineGenericParameters(Enumerable.Range(0, arity).Select(i => "T" + i).ToArray());
                    // The enum gets only its int value field and no named values, unlike WPF enums
                    // such as Visibility, so Enum.ToString and Enum.Parse find no names.
                    if (isEnum) tb.DefineField("value__", typeof(int), FieldAttributes.Public | FieldAttributes.SpecialName | FieldAttributes.RTSpecialName);
                    p.Builders[t.Key] = tb;
                }

                p.Emit = true;
                foreach (KeyValuePair<string, Info> t in p.Infos) DefineMembers(p, p.Builders[t.Key], t.Value);

                foreach (TypeBuilder tb in p.Builders.Values) tb.CreateType();
                return ab;
            }
            finally
            {
                readers.ForEach(pe => pe.Dispose());
            }
        }

        /// <summary>
        /// Gives the type each member that is referenced on it, with the signature the reference names: fields (static, left
        /// unset), interface methods (abstract), else constructors and methods whose body throws NotSupportedException.
        /// </summary>
        private static void DefineMembers(Provider p, TypeBuilder tb, Info info)
        {
            var seen = new HashSet<string>();
            foreach ((MetadataReader r, MemberReference m) in info.Members)
            {
                string name = r.GetString(m.Name);
                if (m.GetKind() == MemberReferenceKind.Field)
                {
                    Type type = m.DecodeFieldSignature(p, new[] { info.Generics });
                    if (seen.Add(name)) tb.DefineField(name, type, FieldAttributes.Public | FieldAttributes.Static);
                    continue;
                }

                BlobReader blob = r.GetBlobReader(m.Signature);
                SignatureHeader head = blob.ReadSignatureHeader();
                int arity = head.IsGeneric ? blob.ReadCompressedInteger() : 0;
                MethodSignature<Type> sig = m.DecodeMethodSignature(p, new[] { info.Generics }); // method type parameters as object: a key
                if (!seen.Add($"{head.IsInstance} {sig.ReturnType} {name}`{arity}({string.Join(",", sig.ParameterTypes)})")) continue;
                ILGenerator il;
                if (name == ".ctor")
                    il = tb.DefineConstructor(MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName
                        | MethodAttributes.RTSpecialName, CallingConventions.HasThis, sig.ParameterTypes.ToArray()).GetILGenerator();
                else
                {
                    // Instance methods of classes are emitted non-virtual, unlike WPF members such
                    // as FrameworkElement.MeasureOverride, which are virtual and can be
                    // overridden.
                    MethodBuilder mb = tb.DefineMethod(name, MethodAttributes.Public | MethodAttributes.HideBySig | (!head.IsInstance ? MethodAttributes.Static
                        : info.Interface ? MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.NewSlot : 0),
                        head.IsInstance ? CallingConventions.HasThis : CallingConventions.Standard);
                    if (arity > 0)
                        sig = m.DecodeMethodSignature(p, new[] { info.Generics, mb.DefineGenericParameters(Enumerable.Range(0, arity).Select(i => "M" + i).ToArray()) });
                    mb.SetSignature(sig.ReturnType, null, null, sig.ParameterTypes.ToArray(), null, null);
                    if (info.Interface) continue;
                    il = mb.GetILGenerator();
                }

                il.Emit(OpCodes.Ldstr, "WPF is not available here");
                il.Emit(OpCodes.Newobj, typeof(NotSupportedException).GetConstructor(new[] { typeof(string) }));
                il.Emit(OpCodes.Throw);
            }
        }

        /// <summary>Records the target's types that one assembly names, and how it names them.</summary>
        private static void Scan(MetadataReader r, Provider p)
        {
            if (!r.AssemblyReferences.Any(h => r.GetString(r.GetAssemblyReference(h).Name) == p.Target)) return;
            foreach (TypeReferenceHandle h in r.TypeReferences) p.Record(r, h);
            for (int i = 1; i <= r.GetTableRowCount(TableIndex.TypeSpec); i++)
                r.GetTypeSpecification(MetadataTokens.TypeSpecificationHandle(i)).DecodeSignature(p, null);
            foreach (MemberReference m in r.MemberReferences.Select(r.GetMemberReference))
            {
                if (m.GetKind() == MemberReferenceKind.Field) m.DecodeFieldSignature(p, null);
                else m.DecodeMethodSignature(p, null);
                EntityHandle parent = m.Parent;
                if (parent.Kind == HandleKind.TypeSpecification) // a generic instance: its generic type
                {
                    BlobReader b = r.GetBlobReader(r.GetTypeSpecification((TypeSpecificationHandle)parent).Signature);
                    if (b.ReadSignatureTypeCode() == SignatureTypeCode.GenericTypeInstance && b.ReadByte() != 0) parent = b.ReadTypeHandle(); // after class/valuetype
                }

                if (parent.Kind == HandleKind.TypeReference && p.Record(r, (TypeReferenceHandle)parent) is Info info) info.Members.Add((r, m));
            }

            foreach (TypeDefinition t in r.TypeDefinitions.Select(r.GetTypeDefinition))
            {
                foreach (FieldDefinitionHandle f in t.GetFields()) r.GetFieldDefinition(f).DecodeSignature(p, null);
                foreach (MethodDefinitionHandle m in t.GetMethods()) r.GetMethodDefinition(m).DecodeSignature(p, null);
                foreach (EntityHandle i in t.GetInterfaceImplementations().Select(i => r.GetInterfaceImplementation(i).Interface))
                    if (i.Kind == HandleKind.TypeReference && p.Record(r, (TypeReferenceHandle)i) is Info info) info.Interface = true;
            }
        }

        /// <summary>Reads signatures: records the target's types (value type or not); then (Emit) gives their types.</summary>
        private sealed class Provider : ISignatureTypeProvider<Type, Type[][]>
        {
            public string Target;
            public bool Emit;
            public readonly SortedDictionary<string, Info> Infos = new SortedDictionary<string, Info>(StringComparer.Ordinal);
            public readonly Dictionary<string, TypeBuilder> Builders = new Dictionary<string, TypeBuilder>();

            /// <summary>The target's type that the reference names (recorded), or null.</summary>
            public Info Record(MetadataReader r, TypeReferenceHandle h)
            {
                string name = FullName(r, h, out AssemblyName asm);
                if (asm?.Name != Target) return null;
                return Infos.TryGetValue(name, out Info info) ? info : Infos[name] = new Info();
            }

            private static string FullName(MetadataReader r, TypeReferenceHandle h, out AssemblyName asm)
            {
                TypeReference t = r.GetTypeReference(h);
                string name = r.GetString(t.Name);
                if (t.ResolutionScope.Kind == HandleKind.TypeReference)
                    return FullName(r, (TypeReferenceHandle)t.ResolutionScope, out asm) + "+" + name;
                asm = null;
                if (t.ResolutionScope.Kind == HandleKind.AssemblyReference)
                {
                    AssemblyReference a = r.GetAssemblyReference((AssemblyReferenceHandle)t.ResolutionScope);
                    asm = new AssemblyName { Name = r.GetString(a.Name), Version = a.Version, CultureName = r.GetString(a.Culture) };
                    if ((a.Flags & AssemblyFlags.PublicKey) != 0) asm.SetPublicKey(r.GetBlobBytes(a.PublicKeyOrToken));
                    else asm.SetPublicKeyToken(r.GetBlobBytes(a.PublicKeyOrToken));
                }

                return t.Namespace.IsNil ? name : r.GetString(t.Namespace) + "." + name;
            }

            public Type GetTypeFromReference(MetadataReader r, TypeReferenceHandle h, byte rawTypeKind)
            {
                if (!Emit)
                {
                    if (Record(r, h) is Info info && rawTypeKind == (byte)SignatureTypeKind.ValueType) info.ValueType = true;
                    return typeof(object);
                }

                string name = FullName(r, h, out AssemblyName asm);
                return asm?.Name == Target ? Builders[name] : Type.GetType(name + ", " + asm, true);
            }

            public Type GetTypeFromSpecification(MetadataReader r, Type[][] c, TypeSpecificationHandle h, byte k) => r.GetTypeSpecification(h).DecodeSignature(this, c);
            public Type GetTypeFromDefinition(MetadataReader r, TypeDefinitionHandle h, byte k) => typeof(object); // never in a WPF signature
            public Type GetPrimitiveType(PrimitiveTypeCode code) => Type.GetType("System." + code);
            public Type GetSZArrayType(Type t) => t.MakeArrayType();
            public Type GetArrayType(Type t, ArrayShape shape) => t.MakeArrayType(shape.Rank);
            public Type GetByReferenceType(Type t) => t.MakeByRefType();
            public Type GetPointerType(Type t) => t.MakePointerType();
            public Type GetPinnedType(Type t) => t;
            public Type GetModifiedType(Type modifier, Type t, bool isRequired) => t;
            public Type GetGenericInstantiation(Type g, ImmutableArray<Type> args) => Emit ? g.MakeGenericType(args.ToArray()) : g;
            public Type GetGenericTypeParameter(Type[][] c, int index) => c != null && c[0].Length > index ? c[0][index] : typeof(object);
            public Type GetGenericMethodParameter(Type[][] c, int index) => c != null && c.Length > 1 ? c[1][index] : typeof(object);
            public Type GetFunctionPointerType(MethodSignature<Type> signature) => typeof(IntPtr);
        }
    }
}
