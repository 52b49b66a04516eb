using System;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// One dongle record as reported by the driver's read-dongles task: its global id, built from
    /// the 8-byte serial number, and the date it was made.
    /// </summary>
    internal class DongleDescriptor
    {
        public Guid GlobalId { get; set; }

        public DateTime ManufacturedDate { get; set; }
    }
}
