using System;
using System.Threading.Tasks;

using ElleVo.Common.Events;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
    /// <summary>
    /// Interface that handles the CRUD stuff for the View
    /// </summary>
    public interface ITideService : ITideProvider
    {
        /// <summary>
        /// Remove a tide station from the definition.  Removes all the tide records too
        /// </summary>
        /// <param name="spec">Specification for the removal</param>
        void RemoveTideStation(TideStationRemoveSpec spec);    
        /// <summary>
        /// Create a Tide Station from a path and import type
        /// </summary>
        /// <param name="spec">The details for the creation</param>
        Task CreateTideStationAsync(TideStationCreationSpec spec);
        /// <summary>
        /// Event args fired when a tide station is added
        /// </summary>
        event EventHandler<ElleVo.Common.Events.EventArgs<TideStation>> Added;

        /// <summary>
        /// EventArgs fired when a tide station is removed
        /// </summary>
        event EventHandler<ElleVo.Common.Events.EventArgs<TideStation>> Removed;

        /// <summary>
        /// Event fired when a Tide Station's data has been changed
        /// </summary>
        event EventHandler<ElleVo.Common.Events.EventArgs<TideStation>> StationChanged;
        /// <summary>
        /// Notify the IoC that the station has changed
        /// </summary>
        /// <param name="station"></param>
        void NotifyChanged(TideStation station);
    }
}
