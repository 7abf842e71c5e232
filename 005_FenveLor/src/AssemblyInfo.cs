using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Revit.Tests")]
