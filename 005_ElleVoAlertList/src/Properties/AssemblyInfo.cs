using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("005_ElleVoAlertList.Tests")]
