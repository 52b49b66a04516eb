/*
 * One log entry, and its conversion to and from a single text line with timestamp, category and
 * message separated by a pipe character.
 */
using System;
using ElleVo.Common.ViewModel;

namespace ElleVo.TraceListener.Models
{
    public class LogItem : BindableObject
    {
        const char SEPARATOR = '|';
        /// <summary>
        /// The hour is 24-hour but an AM/PM designator follows it; parsing uses the same pattern,
        /// so a line written by Serialize round-trips.
        /// </summary>
        const string TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss tt";

        public LogItem(DateTime timeStamp, string category, string message)
        {
            TimeStamp = timeStamp;
            Category = category;
            Message = message;
        }

        /// <summary>
        /// A message or category that contains '|' splits into more than three parts, so that line
        /// comes back as null and callers skip it. Bad timestamps also give null instead of
        /// throwing.
        /// </summary>
        public static LogItem Deserialize(string serializedLogItem)
        {
            string[] parts = serializedLogItem.Split(SEPARATOR);
            if (parts.Length != 3)
                return null;

            try
            {
                return new LogItem(DateTime.ParseExact(parts[0], TIMESTAMP_FORMAT, null), parts[1], parts[2]);
            }
            catch (ArgumentNullException)
            {
                // SWALLOW
            }
            catch (FormatException)
            {
                // SWALLOW
            }

            return null;
        }

        public DateTime TimeStamp { get; protected set; }

        public string Category { get; protected set; }

        public string Message { get; protected set; }

        public string Serialize()
        {
            return $"{TimeStamp.ToString(TIMESTAMP_FORMAT)}{SEPARATOR}{Category}{SEPARATOR}{Message}";
        }
    }
}
