/*
 * Declares two class attributes and the abstract base for decoded sentences. One attribute holds
 * an ObservationType value and the other a descriptor string, which may appear several times, such
 * as "--GGA" on NmeaGga. A sentence stores the system time it arrived at and a latency;
 * subtracting the latency gives ActualSystemTime, and UtcTime is converted from that. It can also
 * hold a raw byte slice given by Data, Offset and Count. Subclasses supply ToObservations, a view
 * model and CodeSentence, and the base caches the observation list on first read.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ObservationTypesAttribute: Attribute
    {
        public ObservationTypesAttribute(ObservationType observationTypes)
        {
            ObservationTypes = observationTypes;
        }

        public ObservationType ObservationTypes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DataSentenceDescriptorAttribute : Attribute
    {
        public DataSentenceDescriptorAttribute(string descriptor)
        {
            Descriptor = descriptor;
        }

        public string Descriptor { get; private set; }
    }

    [Serializable]
    public abstract class DataSentence : IEquatable<DataSentence>
    {
        byte[] data;
        
        protected List<Observation> observations;
        private static DateTime InvalidDateTime = DateTime.MinValue;

        protected DataSentence()
        {
            Latency = TimeSpan.FromSeconds(0);
        }
        
        protected DataSentence(TimeSpan systemTime)
        {
            SystemTime = systemTime;
            Latency = TimeSpan.FromSeconds(0);
        }

        protected DataSentence(TimeSpan systemTime, byte[] data, int offset, int count)
            : this(systemTime)
        {
            // Data is assigned before Offset and Count because its setter resets them to 0 and the
            // full array length; in the other order the caller's slice would be lost.
            Data = data;
            Offset = offset;
            Count = count;
        }

        protected DataSentence(TimeSpan systemTime, byte[] data)
            : this(systemTime, data, 0, data.Length)
        {
        }
        public virtual string Name { get { return GetType().Name; } }
        public TimeSpan SystemTime { get;protected set; }
        public DateTime UtcTime { get { return TimeController.UtcFromSystem(ActualSystemTime); } }
        public TimeSpan Latency { get;set; }
        /// <summary>
        /// Example: SystemTime 10 s with Latency 0.2 s gives 9.8 s, and this corrected value is
        /// what UtcTime converts.
        /// </summary>
        public virtual TimeSpan ActualSystemTime { get { return SystemTime - Latency; } }
        public byte[] Data { get { return data; } set { data = value;Offset = 0; Count = data.Length; } }
        public int Offset { get;protected set; }
        public int Count { get; protected set; }

        /// <summary>
        /// Allows a DataSentence to be treated as a collection of observations, allowing processing at the
        /// observation level rather than the DataSentence level.
        /// </summary>
        public virtual IList<Observation> Observations
        {
            get
            {
                // The list is built once by ToObservations on first read and then returned from
                // the field, so later changes to the sentence do not show up unless a subclass
                // clears the protected field.
                if (observations == null)
                    observations = ToObservations();
                return observations;
            }
        }

        public virtual DataSentenceViewModel ViewModel { get { return null; } }
        public virtual List<Observation> ToObservations()
        {
            return new List<Observation>();
        }

        public virtual string CodeSentence()
        {
            throw new NotImplementedException();
        }

        public virtual bool Equals(DataSentence other)
        {
            // Equality is by runtime type only, so two NmeaGga sentences with different positions
            // compare equal.
            return GetType().Equals(other.GetType());
        }
    }
}
