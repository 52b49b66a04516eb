using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("008_ElleVoBackgrounds.Tests")]
