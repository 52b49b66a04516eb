// Stand-in for Infragistics: resolves the services registered with the reporting engine at run time.
using System;
using System.Collections.Generic;

namespace Infragistics.Reports.Engine;

public interface IRuntimeServices
{
    IEnumerable<Lazy<T, TMetadata>> ResolveAll<T, TMetadata>();
}
