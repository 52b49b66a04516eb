using System.Runtime.CompilerServices;

// The report model and its PDF writer are internal; the part's tests reach them directly.
[assembly: InternalsVisibleTo("109_Infragistics.Tests")]
