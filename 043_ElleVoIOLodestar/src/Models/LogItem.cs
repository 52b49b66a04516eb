/*
 * A timestamped, categorized message for UI binding that can be saved as one pipe-separated line
 * and read back from it.
 */
using System;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Models
{
    public class LogItem : BindableObject
    {
        private const char SEPARATOR = '|';
        /// <summary>
        /// Serialize and Deserialize must both use this exact pattern, including the 24-hour HH
        /// together with tt, or parsing fails.
        /// </summary>
        private const string TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss.fff tt";

        public LogItem(DateTime timeStamp, string category, string message)
        {
            TimeStamp = timeStamp;
            Category = category;
            Message = message;
        }

        /// <summary>
        /// Returns null unless the text splits into exactly three parts and the first part matches
        /// the timestamp format. A message that itself contains a pipe splits into more than three
        /// parts, so it does not read back.
        /// </summary>
        public static LogItem Deserialize(string serializedLogItem)
        {
            var elems = serializedLogItem.Split(SEPARATOR);
            if (elems.Length != 3)
            {
                return null;
            }

            try
            {
                var timeStamp = DateTime.ParseExact(elems[0], TIMESTAMP_FORMAT, null);
                return new LogItem(timeStamp, elems[1], elems[2]);
            }
            catch (ArgumentNullException)
            {
                // Ignore
            }
            catch (FormatException)
            {
                // Ignore
            }

            return null;
        }

        public DateTime TimeStamp { get; protected set; }
        public string TimeStampString => TimeStamp.ToString(TIMESTAMP_FORMAT);

        public string Category { get; protected set; }

        public string Message { get; protected set; }

        public string Serialize()
        {
            return $"{TimeStamp.ToString(TIMESTAMP_FORMAT)}{SEPARATOR}{Category}{SEPARATOR}{Message}";
        }
    }
}
