using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("100_ElleVoTimeSync.Tests")]
