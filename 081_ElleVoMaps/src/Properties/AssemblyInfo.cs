using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("081_ElleVoMaps.Tests")]
