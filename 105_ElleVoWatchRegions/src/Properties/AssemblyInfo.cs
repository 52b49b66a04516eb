using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("105_ElleVoWatchRegions.Tests")]
