using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("051_ElleVoIOTelvalorHypermag.Tests")]
