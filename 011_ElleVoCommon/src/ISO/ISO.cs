using System.Collections.Generic;

namespace ElleVo.Common.ISO
{
    /// <summary>
    /// Base for an ISO standard that defines a list of entries, such as ISO 3166 countries.
    /// </summary>
    /// <typeparam name="T">The type of entry the standard defines.</typeparam>
    public abstract class ISO<T>
    {
        /// <summary>
        /// Gets the standard number, for example 3166.
        /// </summary>
        public abstract int Number { get; }

        /// <summary>
        /// Gets the standard name, for example "ISO 3166".
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the entries of the standard.
        /// </summary>
        public IList<T> Models { get; protected set; }
    }
}
