using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("078_ElleVoLaybackConnection.Tests")]
