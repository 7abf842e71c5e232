using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Acad.Tests")]
[assembly: InternalsVisibleTo("Exchange.Tests")]
