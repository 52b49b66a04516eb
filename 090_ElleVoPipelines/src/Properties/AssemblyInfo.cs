using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("090_ElleVoPipelines.Tests")]
