using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("058_ElleVoIORov.Tests")]
