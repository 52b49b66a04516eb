using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("009_ElleVoBigTextView.Tests")]
