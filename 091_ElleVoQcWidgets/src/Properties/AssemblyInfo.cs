using System.Runtime.CompilerServices;

// The monitors, their configurations and the tilt helpers are internal; the part's tests reach them.
[assembly: InternalsVisibleTo("091_ElleVoQcWidgets.Tests")]
