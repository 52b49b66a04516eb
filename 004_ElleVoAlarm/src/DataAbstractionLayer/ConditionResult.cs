namespace ElleVo.Alarm.DataAbstractionLayer
{
    /// <summary>
    /// Stored record of one condition of an alarm, with the results it gives when met; the Id is
    /// the condition's item key.
    /// </summary>
    internal class ConditionResult
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SequenceNumber { get; set; }
        public string Condition { get; set; }
        public AlarmResults Results { get; set; }

        /// <summary>
        /// Parameterless constructor lets the storage layer create instances when reading records.
        /// </summary>
        public ConditionResult()
        {
        }
    }
}
