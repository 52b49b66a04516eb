using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("092_ElleVoRelativePosition.Tests")]
