/*
 * Event arguments holding one non-null sentence of a specific type. The implicit conversion from
 * the sentence and the explicit conversion back let handlers wrap and unwrap it directly.
 */
using System;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.Events
{
    public class DataSentenceEventArgs<T> : EventArgs where T : DataSentence
    {
        public static implicit operator DataSentenceEventArgs<T>(T observation) => new DataSentenceEventArgs<T>(observation);
        public static explicit operator T(DataSentenceEventArgs<T> e) => e.DataSentence;

        public DataSentenceEventArgs(T observation)
        {
            // A null sentence throws ArgumentNullException, even when passed through the implicit
            // conversion.
            if (observation == null)
                throw new ArgumentNullException();
            DataSentence = observation;
        }

        public T DataSentence { get; private set; }
    }
}
