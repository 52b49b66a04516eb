using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("059_ElleVoIOS7K.Tests")]
