/*
 * Carries what is needed to create a tide station: name, description, usage flag, station type and
 * optional records, plus a new Guid drawn in the constructor.
 */
using System;
using System.Collections.Generic;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
    public class TideStationCreationSpec
    {
        public Guid UniqueId { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }
        /// <summary>
        /// Unlike the other properties, GridSpacing can be set from outside, and the constructor
        /// leaves it at zero.
        /// </summary>
        public double GridSpacing { get; set; }
        public bool IsUsed { get; protected set; }
        public TideStationType StationType { get; protected set; }
        public IEnumerable<TideRecord> Records { get; protected set; }
        public TideStationCreationSpec(string name, string description, bool isUsed, TideStationType stationType, IEnumerable<TideRecord> records)
        {
            UniqueId = Guid.NewGuid();
            Name = name;
            Description = description;
            IsUsed = isUsed;
            StationType = stationType;
            Records = records;
        }

        public void Validate()
        {
        }
    }
}
