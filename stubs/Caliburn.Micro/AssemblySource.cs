// Stand-in for Caliburn.Micro 3.x: AssemblySource, the assemblies searched for views and view models.
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>A source of assemblies that are inspectable by the framework.</summary>
    public static class AssemblySource
    {
        /// <summary>The singleton instance of the AssemblySource used by the framework.</summary>
        public static readonly IObservableCollection<Assembly> Instance = new BindableCollection<Assembly>();
    }
}
