using System;
using System.Reflection;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Class for use in creating data publishers
    /// </summary>
    public static class DataPublisherFactory
    {
        /// <summary>
        /// Lazy initialised Observation assembly
        /// </summary>
        private static readonly Lazy<Assembly> lazyObservationAssembly = new Lazy<Assembly>(() => typeof(Observation).Assembly);

        /// <summary>
        /// Gets a Observation type by name
        /// </summary>
        /// <param name="observationTypeName">Type name to find</param>
        /// <returns>Observation</returns>
        public static Type GeObservationType(string observationTypeName)
        {
            // The observation assembly is searched first; when the type is not found there,
            // Type.GetType is tried, which finds only types it can resolve from the name as given.
            return lazyObservationAssembly.Value.GetType(observationTypeName) ?? Type.GetType(observationTypeName);
        }
    }
}
