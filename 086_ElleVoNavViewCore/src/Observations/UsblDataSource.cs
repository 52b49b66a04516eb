using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Source of USBL fixes. A driver keeps its processed fixes and its raw, uncorrected fixes on
    /// separate sources; IsRaw tells them apart.
    /// </summary>
    public class UsblDataSource : DataSource<UsblObservation>
    {
        /// <summary>
        /// The id is derived from the parent's id and the static name, so the same driver gets the
        /// same source id on every run.
        /// </summary>
        public static UsblDataSource Create(Guid namespaceId, string staticName, bool raw = false, string displayName = null)
        {
            return new UsblDataSource(new UniqueName(displayName ?? staticName, GuidUtility.Create(namespaceId, staticName)), raw);
        }

        /// <summary>
        /// A source that takes its name and id from its owner (the USBL simulation).
        /// </summary>
        public static UsblDataSource Create(IUniqueName source, bool raw = false)
        {
            return new UsblDataSource(source, raw);
        }

        protected UsblDataSource(IUniqueName source, bool raw) : base(source)
        {
            IsRaw = raw;
        }

        public bool IsRaw { get; }
    }
}
