using System.Runtime.CompilerServices;

// The document service's storage contract is internal; the part's tests give the service an
// in-memory store through it.
[assembly: InternalsVisibleTo("021_ElleVoDocuments.Tests")]
