// Stand-in for Infragistics: the engine's registry of run-time services (font loaders and the like).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Reports.Engine;

/// <summary>
/// Keeps the services registered with <see cref="Register{T, TMetadata}"/> for the whole process and resolves them
/// in the order they were registered.
/// </summary>
public class RuntimeServiceManager : IRuntimeServices
{
    private static readonly List<object> Registrations = new List<object>();

    public IEnumerable<Lazy<T, TMetadata>> ResolveAll<T, TMetadata>()
    {
        lock (Registrations)
        {
            return Registrations.OfType<Lazy<T, TMetadata>>().ToList();
        }
    }
}
