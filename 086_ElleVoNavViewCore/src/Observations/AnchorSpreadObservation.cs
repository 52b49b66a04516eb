/*
 * Carries a list of anchors stamped with a system time. Each anchor has an id, a latitude and
 * longitude, and a status. The list is stored as given and exposed read-only.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class AnchorData
    {
        public string Id { get; set; }
        public Latitude Latitude { get; set; }
        public Longitude Longitude { get; set; }
        public AnchorStatus Status { get; set; }
    }

    public class AnchorSpreadObservation : Observation
    {
        public AnchorSpreadObservation(TimeSpan systemTime, IReadOnlyList<AnchorData> anchors)
            : base(systemTime)
        {
            Anchors = anchors;
        }

        public IReadOnlyList<AnchorData> Anchors { get; }
    }
}
