using System;

namespace ElleVo.Alarm.DataAbstractionLayer
{
    /// <summary>
    /// Stored record of one raised alarm: which alarm and condition raised it, at what level and
    /// when, on which station, and when it was acknowledged and cleared (null until then). The Id
    /// is the event's item key.
    /// </summary>
    internal class AlarmEvent
    {
        public string Id { get; set; }
        public Guid AlarmId { get; set; }
        public Guid ConditionId { get; set; }
        public string StationId { get; set; }
        public int AlarmLevel { get; set; }
        public string Message { get; set; }
        public string Condition { get; set; }
        public DateTime TimeStampUtc { get; set; }
        public DateTime? AcknowledgementTime { get; set; }
        public DateTime? ClearedTime { get; set; }

        /// <summary>
        /// Parameterless constructor lets the storage layer create instances when reading records.
        /// </summary>
        public AlarmEvent()
        {
        }

        public override string ToString()
        {
            return $"Alarm event {Id}: alarm {AlarmId}, level {AlarmLevel}, \"{Message}\" at {TimeStampUtc:O}";
        }
    }
}
