using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("102_ElleVo.Tests")]
