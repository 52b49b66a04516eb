/*
 * Non-generic event arguments around one sentence. Unlike the generic form, the constructor
 * accepts null, and ToString shows the sentence's own text.
 */
using System;
using System.Globalization;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.Events
{
    public class DataSentenceEventArgs : EventArgs
    {
        public DataSentenceEventArgs(DataSentence dataSentence)
        {
            DataSentence = dataSentence;
        }

        /// <summary>
        /// Subclasses can replace the sentence after construction.
        /// </summary>
        public DataSentence DataSentence { get; protected set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, DataSentence.ToString());
        }
    }
}
