using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("054_ElleVoIOPosMv.Tests")]
