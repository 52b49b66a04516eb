using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("075_ElleVoIOValeportSV.Tests")]
