using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("103_ElleVoVehicles.Tests")]
