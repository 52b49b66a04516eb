using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("052_ElleVoIOBelravex.Tests")]
