using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("056_ElleVoIOR2Sonic.Tests")]
