/*
 * Holds the settings for query output: output type, timestamp kind and format, the formatters
 * list, and attribute headers.
 */
using System;
using System.Collections.Generic;
using Config = ElleVo.Configuration;

namespace ElleVo.DataArchive.Query.Models
{
    public class DataQueryOutputConfig
    {
        public OutputType OutputType { get; set; }
        public DateTimeKind TimestampKind { get; set; }
        public string TimestampFormat { get; set; }

        public List<Formatter> Formatters { get; set; }

        /// <summary>
        /// Starts empty and can be reassigned only inside this class, so callers add to the list
        /// rather than replacing it.
        /// </summary>
        public List<string> AttributeHeaders { get; private set; } = new List<string>();
    }
}
