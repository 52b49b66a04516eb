/*
 * Event arguments that carry one DataSentence to handlers. The setter is protected, so only this
 * class or a subclass can replace the sentence.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IODevice.Events
{
    public class DataSentenceEventArgs : EventArgs
    {
        public DataSentenceEventArgs(DataSentence dataSentence)
        {
            DataSentence = dataSentence;
        }

        public DataSentence DataSentence { get; protected set; }
    }
}
