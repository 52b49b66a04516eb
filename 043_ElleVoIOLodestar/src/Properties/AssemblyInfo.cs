using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("043_ElleVoIOLodestar.Tests")]
