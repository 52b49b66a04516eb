/*
 * Exposes a set of DTMs, with events for a DTM being added or removed and for the set being loaded
 * or unloaded.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.DTM {
    public interface IDtmProvider {
        IEnumerable<IDtm> Dtms { get; }

        event EventHandler<IDtm> DtmAdded;
        event EventHandler<IDtm> DtmRemoved;

        event EventHandler Loaded;
        event EventHandler Unloaded;
    }
}
