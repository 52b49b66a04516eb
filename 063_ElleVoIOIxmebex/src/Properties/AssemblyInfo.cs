using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("063_ElleVoIOIxmebex.Tests")]
