using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("061_ElleVoIOSick.Tests")]
