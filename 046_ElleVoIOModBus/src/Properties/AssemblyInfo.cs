using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("046_ElleVoIOModBus.Tests")]
