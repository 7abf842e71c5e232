using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GARBELIA.Tests")]
