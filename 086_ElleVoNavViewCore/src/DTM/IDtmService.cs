using System;

namespace ElleVo.NavViewCore.DTM {

    /// <summary>
    /// Service that handles Elevations, Column Profiles, and Graphical Profiles
    /// as it relates to the DTM files known by the system.
    /// <para>Used by multiple views to ensure a coerent data picture within an 
    /// operational space.</para>
    /// </summary>
    public interface IDtmService : IQueryableDtmProvider {

        /// <summary>
        /// Raises DtmAdded with the DTM that was added.
        /// </summary>
        void AddDtm(IQueryableDtm dtm);

        void RemoveDtm(IQueryableDtm dtm);

        event EventHandler<IQueryableDtm> DtmAdded;

        event EventHandler<IQueryableDtm> DtmRemoved;

        /// <summary>
        /// Loaded is raised through NotifyLoaded, while NotifyUnloaded has no matching event on
        /// this interface.
        /// </summary>
        void NotifyLoaded();
        void NotifyUnloaded();
        event EventHandler Loaded;
    }
}
