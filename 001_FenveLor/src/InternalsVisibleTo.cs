using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Acad.Tests")]
