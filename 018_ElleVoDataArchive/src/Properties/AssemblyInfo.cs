using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("018_ElleVoDataArchive.Tests")]
