using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Revit.Tests")]
[assembly: InternalsVisibleTo("Exchange.Tests")]
