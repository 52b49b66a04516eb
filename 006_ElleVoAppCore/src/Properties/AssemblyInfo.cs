using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("006_ElleVoAppCore.Tests")]
