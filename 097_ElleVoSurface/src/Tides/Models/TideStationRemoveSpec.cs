/*
 * Copies the station's Guid and database id at construction, so later changes to the station do
 * not change what gets removed.
 */
using System;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
    public class TideStationRemoveSpec
    {
        public TideStationRemoveSpec(TideStation tideStation)
        {
            Id = tideStation.Id;
            DbId = tideStation.TideStationId;
        }
        public Guid Id { get; private set; }
        public int DbId { get; private set; }
    }
}
