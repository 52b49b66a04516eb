using System.Collections.Generic;

namespace ElleVo.NavViewCore.DTM {

    /// <summary>
    /// Service that handles Elevations, Column Profiles, and Graphical Profiles
    /// as it relates to the DTM files known by the system.
    /// <para>Used by multiple views to ensure a coerent data picture within an 
    /// operational space.</para>
    /// </summary>
    public interface IQueryableDtmProvider {

        /// <summary>
        /// Every known DTM, whether or not it is used.
        /// </summary>
        IEnumerable<IQueryableDtm> Dtms { get; }
    }
}
