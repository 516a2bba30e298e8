using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZalviRio.Tests")]
