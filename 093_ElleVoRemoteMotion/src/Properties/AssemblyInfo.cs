using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("093_ElleVoRemoteMotion.Tests")]
