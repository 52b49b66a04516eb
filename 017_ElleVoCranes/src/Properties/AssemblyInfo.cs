using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("017_ElleVoCranes.Tests")]
