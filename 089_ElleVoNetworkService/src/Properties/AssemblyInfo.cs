using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("089_ElleVoNetworkService.Tests")]
