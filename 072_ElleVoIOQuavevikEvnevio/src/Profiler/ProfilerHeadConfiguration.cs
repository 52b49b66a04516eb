using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    /// <summary>
    /// Settings for one profiler head: its card slot, whether it keeps its own offsets, and its
    /// rigid transform. Saved to XML and compared by value.
    /// </summary>
    internal  class ProfilerHeadConfiguration : IEquatable<ProfilerHeadConfiguration>
    {
        #region Private Members

        private int slotNumber;

        #endregion Private Members

        #region Construction

        /// <summary>
        /// Parameterless constructor for a default configuration.
        /// </summary>
        public ProfilerHeadConfiguration()
        {
            // Slot 2 is the default; the parent configuration sets slot 3 for its slave head.
            SlotNumber = 2;
            RigidTransform = new RigidTransform();
        }

        /// <summary>
        /// Constructor for a new configuration that is a copy of an existing configuration. This allows the existing
        /// configuration to be inserted into the change stack without a special deep copy call.
        /// </summary>
        public ProfilerHeadConfiguration(ProfilerHeadConfiguration other)
        {
            SlotNumber = other.SlotNumber;
            OverrideRigidTransform = other.OverrideRigidTransform;
            // The transform is copied through its own constructor, so edits to the copy do not
            // reach the configuration it was made from.
            RigidTransform = new RigidTransform(other.RigidTransform);
        }

        /// <summary>
        /// Returns null for a missing element or for any exception while reading. Callers use ?? so
        /// that a bad element keeps their current value.
        /// </summary>
        public static explicit operator ProfilerHeadConfiguration(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                var config = new ProfilerHeadConfiguration();
                config.FromXElement(element);
                return config;
            }
            catch
            {
                return null;
            }
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// The card slot number that the profiler head is sitting in, limited to the range 0 to 12.
        /// </summary>
        public int SlotNumber
        {
            get { return slotNumber; }
            // Out-of-range values are clamped rather than rejected: 15 is stored as 12, and -1 as
            // 0.
            set { slotNumber = value.Clamp(0, 12); }
        }

        /// <summary>
        /// Whether to override the rigit transform offsets from other input devices; if false, this device
        /// will inherit the rigid transform from the preferred position source.
        /// </summary>
        public bool OverrideRigidTransform { get; set; }

        /// <summary>
        /// The rigid transform of the transducer.
        /// </summary>
        public RigidTransform RigidTransform { get; set; }

        #endregion Properties

        #region Serialization


        /// <summary>
        /// Element names come from nameof, so renaming a property changes the XML and files saved
        /// earlier no longer load that value.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(SlotNumber), SlotNumber),
                new XElement(nameof(OverrideRigidTransform), OverrideRigidTransform),

                RigidTransform.ToXElement(nameof(RigidTransform)));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing element keeps the current value; a loaded value still goes through the
            // clamping setter.
            SlotNumber = (int?)element.Element(nameof(SlotNumber)) ?? SlotNumber;

            OverrideRigidTransform = (bool?)element.Element(nameof(OverrideRigidTransform)) ?? OverrideRigidTransform;

            RigidTransform = (RigidTransform)element.Element(nameof(RigidTransform)) ?? RigidTransform;
        }

        #endregion Serialization

        #region Object Equality

        public bool Equals(ProfilerHeadConfiguration other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The backing field is compared; it always holds the same clamped value as SlotNumber.
            return slotNumber == other.slotNumber &&
                   OverrideRigidTransform == other.OverrideRigidTransform &&
                   Equals(RigidTransform, other.RigidTransform);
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
            // Types must match exactly, so an instance of a derived type never equals this type.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ProfilerHeadConfiguration)obj);
        }
        #endregion Object Equality
    }
}
