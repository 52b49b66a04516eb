using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("026_ElleVoGis.Tests")]
