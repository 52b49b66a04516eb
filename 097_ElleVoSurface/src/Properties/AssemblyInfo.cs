using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("097_ElleVoSurface.Tests")]
