using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("016_ElleVo.Tests")]
