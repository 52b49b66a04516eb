namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Shared parsing and message building for settings that carry a single filter index in field
    /// 3.
    /// </summary>
    public abstract class FilterSentence : ConfigSentence
    {

        /// <summary>
        /// Enumeration that contains indexes for the fields in the sentence
        /// </summary>
        public enum MessageFields
        {
            /// <summary>
            /// The field index of the unique identifier for the sentence
            /// </summary>
            Header = 0,


            /// <summary>
            /// The field index of the config sentences subcategory
            /// </summary>
            SubType = 1,


            /// <summary>
            /// The field index of the config sentences type identifier
            /// </summary>
            ConfigType = 2,


            /// <summary>
            /// The field index of the filter.
            /// </summary>
            Index = 3,


            /// <summary>
            /// The maximum field index
            /// </summary>
            MaxLength = 4
        }
        protected FilterSentence(TimeSpan systemTime, string[] split)
            : base(systemTime)
        {
            if (split == null)
            {
                throw new ArgumentNullException("Filter Sentence");
            }

            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException("Filter Sentence");
            }


            // int.Parse throws FormatException on an empty or non-numeric field.
            int index = int.Parse(split[(int)MessageFields.Index]);
            // Only 0 to 3 are accepted, matching the no, slow, medium and fast filtering regimes.
            if (index < 0 || index > 3)
            {
                throw new ArgumentOutOfRangeException("Filter index out of range");
            }

            this.Filter = (Filter)index;
        }


        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public Filter Filter { get; set; }


        protected static string GetMessage(string classHeader, Filter filter)
        {
            // The checksum is appended before CR LF, so the terminator is excluded from it.
            return NmeaSentence.AppendChecksum($"$PIXSE,CONFIG,{classHeader},{(int)filter}") + "\r\n";
        }
    }
}
