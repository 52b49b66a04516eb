/*
 * Holds the id of the device whose data is mirrored. It adds XML persistence, a copy constructor
 * for edit-then-apply dialogs, and value equality used to detect changes.
 */
using System;
using System.Xml.Linq;

// ReSharper disable once CheckNamespace
namespace ElleVo.IO.MirrorOutput
{
    class MirrorOutputConfig : IEquatable<MirrorOutputConfig>
    {
        #region Constructor

        public MirrorOutputConfig()
        {
            SourceDeviceId = Guid.Empty;
        }

        /// <summary>
        /// Copies the id so a dialog can edit without touching the device's live config.
        /// </summary>
        public MirrorOutputConfig(MirrorOutputConfig other)
        {
            SourceDeviceId = other.SourceDeviceId;
        }

        #endregion


        #region Persistence

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                                new XElement("SourceDeviceId", SourceDeviceId));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            // A missing element casts to null and keeps the current id; present text is parsed as
            // a Guid.
            SourceDeviceId = (Guid?)element.Element("SourceDeviceId") ?? SourceDeviceId;
        }

        #endregion

        #region Properties

        public Guid SourceDeviceId { get; set; }

        #endregion

        #region IEquatable<MirrorOutputConfig>

        /// <summary>
        /// Implement IEquatable to determine whether there are any changes in the MirrorOutputConfig.
        /// </summary>
        public bool Equals(MirrorOutputConfig other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // SourceDeviceId is the only setting, so it alone decides equality.
            return SourceDeviceId.Equals(other.SourceDeviceId);
        }

        #endregion
    }
}
