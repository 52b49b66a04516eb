using System.Collections.Generic;

namespace ElleVo.Alarm.DataAbstractionLayer
{
    /// <summary>
    /// Stored record of one alarm of the shared alarm tree. Type names the model class
    /// (RealTimeAlarm or EmbeddedAlarm); OwningStation is the id of the station that evaluates it;
    /// DataSourceElement holds the data monitor's XML. Deleted rows stay, marked, and Version counts
    /// the changes.
    /// </summary>
    internal class RealTimeAlarm
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ParentId { get; set; }
        public string OwningStation { get; set; }
        public int SequenceNumber { get; set; }
        public string DataSourceElement { get; set; }
        public AlarmResults DefaultResult { get; set; }
        public List<ConditionResult> Conditions { get; set; }
        public bool Deleted { get; set; }
        public int Version { get; set; }

        /// <summary>
        /// Parameterless constructor lets the storage layer create instances when reading records.
        /// </summary>
        public RealTimeAlarm()
        {
        }
    }
}
