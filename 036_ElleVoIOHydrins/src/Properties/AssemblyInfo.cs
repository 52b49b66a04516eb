using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("036_ElleVoIOHydrins.Tests")]
