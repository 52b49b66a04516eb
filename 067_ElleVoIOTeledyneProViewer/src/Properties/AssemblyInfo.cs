using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("067_ElleVoIOTeledyneProViewer.Tests")]
