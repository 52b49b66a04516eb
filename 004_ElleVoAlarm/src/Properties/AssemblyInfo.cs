using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("004_ElleVoAlarm.Tests")]
