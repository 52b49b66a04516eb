using System;
using System.Xml.Linq;

namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    /// <summary>
    /// Timing options and both head configurations of a two-head profiler, saved as one XML
    /// element.
    /// </summary>
    internal class QuavevikProfilerConfiguration : IEquatable<QuavevikProfilerConfiguration>
    {
        #region Construction

        public QuavevikProfilerConfiguration()
        {
            UseMessageTime = false;
            Latency = TimeSpan.FromSeconds(0.0);
            // These slot numbers are kept when the XML has no Master or Slave element.
            Master = new ProfilerHeadConfiguration{SlotNumber = 2};
            Slave = new ProfilerHeadConfiguration{SlotNumber = 3};
        }

        public QuavevikProfilerConfiguration(QuavevikProfilerConfiguration other)
        {
            UseMessageTime = other.UseMessageTime;
            Latency = other.Latency;
            // The heads are copied rather than shared, so changing the copy leaves the original
            // heads unchanged.
            Master = new ProfilerHeadConfiguration(other.Master);
            Slave = new ProfilerHeadConfiguration(other.Slave);
        }

        /// <summary>
        /// Returns null for a missing element, or when any value inside it cannot be read.
        /// </summary>
        public static explicit operator QuavevikProfilerConfiguration(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                var config = new QuavevikProfilerConfiguration();
                config.FromXElement(element);
                return config;
            }
            catch
            {
                return null;
            }
        }

        #endregion Class Construction

        #region Properties

        /// <summary>
        /// When true, avoid requesting ping data and instead use the message time as the ping time. When false, request ping data
        /// and translate PC time to ping time. This mode should be used when the software has no connection to the Progress software
        /// but has knowledge of external latencies.
        /// </summary>
        public bool UseMessageTime { get; set; }

        /// <summary>
        /// The timesource of the received packets will be inaccurate due to the latency between the listener and the device. Using
        /// UseMessageTime as false only addresses the inacuracy if the latency is consistent by ensuring that all times in the StartOfPing
        /// are offset by the same latency. This ensures that the beams and points all lie at the correct relative times, but inaccurate
        /// times relative to other devices. By adding a latency to the timesource in addition to setting this value to true,
        /// time can be made accurate.
        /// </summary>
        public TimeSpan Latency { get; set; }

        /// <summary>
        /// The configuration of the master head.
        /// </summary>
        public ProfilerHeadConfiguration Master { get; set; }

        /// <summary>
        /// The configuration of the slave head.
        /// </summary>
        public ProfilerHeadConfiguration Slave { get; set; }

        #endregion Class Properties

        #region Serialization

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(UseMessageTime), UseMessageTime),
                new XElement(nameof(Latency), Latency),

                Master.ToXElement(nameof(Master)),
                Slave.ToXElement(nameof(Slave))                
                );
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Each element that is absent leaves the value from the constructor or from an earlier
            // load. A value here that cannot be parsed throws, so the explicit operator returns
            // null for the whole configuration.
            UseMessageTime = (bool?)element.Element(nameof(UseMessageTime)) ?? UseMessageTime;

            Latency = (TimeSpan?)element.Element(nameof(Latency)) ?? Latency;            

            // A Master element that cannot be read gives null from the head operator, which keeps
            // the existing head instead of failing the whole load.
            Master = (ProfilerHeadConfiguration)element.Element(nameof(Master)) ?? Master;

            Slave = (ProfilerHeadConfiguration)element.Element(nameof(Slave)) ?? Slave;
        }

        #endregion Serialization

        #region Object Equality

        public bool Equals(QuavevikProfilerConfiguration other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The heads are compared by value, so a copy made with the copy constructor equals its
            // source until either one is edited.
            return UseMessageTime == other.UseMessageTime &&
                   Latency.Equals(other.Latency) &&
                   Equals(Master, other.Master) &&
                   Equals(Slave, other.Slave);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((QuavevikProfilerConfiguration)obj);
        }

        #endregion Object Equality
    }
}
