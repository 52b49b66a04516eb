using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("035_ElleVoIOGnss.Tests")]
