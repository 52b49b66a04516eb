/*
 * Picks a Lodestar sentence type from the tail of a received byte buffer and holds the members
 * that the sentence kinds share. Create looks for a byte equal to 58 at a fixed distance from the
 * end of the buffer. It tries the 46-byte length before the 38-byte one, copies that tail and
 * passes it to the matching sentence class along with the given latency. Two sentences compare
 * equal when they have the same runtime type and the same Id.
 */
namespace ElleVo.IO.LodestarInput.DataSentences
{
    using System;
    using System.Collections.Generic;
    using ElleVo.NavViewCore.Observations;
    using System.Linq;

    public abstract class LodestarDataSentence : DataSentence
    {
        /// <summary>
        /// Fixed lengths, in bytes, of the two message kinds; each is also the distance back from
        /// the buffer end at which the marker byte is expected.
        /// </summary>
        static int Son1MessageLength = 46;
        static int Son2MessageLength = 38;

        public static LodestarDataSentence Create(TimeSpan systemTime, byte[] data, TimeSpan latency)
        {
            // Example: a 50-byte buffer is tested at index 4, and if that byte is not 58, at index
            // 12 for the shorter message; null is returned when neither matches.
            if (data[data.Count() - Son1MessageLength] == 58)
            {
                var son1Data = new byte[Son1MessageLength];
                Array.Copy(data, data.Count() - 46, son1Data, 0, Son1MessageLength);

                return new Son1DataSentence(systemTime, son1Data)
                {
                    Latency = latency,
                };
            }
            else if (data[data.Count() - Son2MessageLength] == 58)
            {
                var son2Data = new byte[Son2MessageLength];
                Array.Copy(data, data.Count() - Son2MessageLength, son2Data, 0, Son2MessageLength);

                return new Son2DataSentence(systemTime, son2Data)
                {
                    Latency = latency,
                };
            }

            return null;
        }

        public LodestarDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public TimeSpan Timestamp { get; protected set; }
        public string Id { get; protected set; }

        public override bool Equals(DataSentence other)
        {
            return (GetType().Equals(other.GetType()) && (other as LodestarDataSentence).Id == Id);
        }

        public void AddObservation(Observation observation)
        {
            // The inherited observations list is created on first use, so callers can add without
            // preparing it.
            if (observations == null)
            {
                observations = new List<Observation>();
            }
            observations.Add(observation);
        }

        public override List<Observation> ToObservations()
        {
            // Returns an empty list here; Son1DataSentence overrides this to build real
            // observations.
            return new List<Observation>();
        }
    }
}
