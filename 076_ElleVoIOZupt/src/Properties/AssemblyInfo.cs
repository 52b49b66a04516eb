using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("076_ElleVoIOZupt.Tests")]
