using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Revit.Tests
{
    // Test fixture, not a WPF stand-in: Mono has no PresentationCore/PresentationFramework, and the
    // plug-in's global classes hold a few fields typed with WPF classes (never used by the jobs under
    // test). Mono loads a class only when every field type resolves, so the tests hand Mono empty
    // classes of those names; any real WPF use still fails.
    internal static class WpfTypeNames
    {
        private static bool _installed;

        internal static void Install()
        {
            if (_installed) return;
            _installed = true;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string name = new AssemblyName(e.Name).Name;
                if (name == "PresentationCore")
                    return Build(name, "System.Windows.Media.SolidColorBrush");
                if (name == "PresentationFramework")
                    return Build(name, "System.Windows.Controls.ProgressBar", "System.Windows.Controls.TextBlock");
                return null;
            };
        }

        private static Assembly Build(string name, params string[] types)
        {
            AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
            ModuleBuilder mb = ab.DefineDynamicModule(name);
            foreach (string t in types)
            {
                mb.DefineType(t, TypeAttributes.Public | TypeAttributes.Class).CreateType();
            }

            return ab;
        }
    }
}
