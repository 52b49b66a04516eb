/*
 * An event argument that carries an AisStaticConfig. The implicit conversion lets a bare config be
 * passed wherever these args are expected, and the explicit conversion gets it back.
 */
using System;

namespace ElleVo.Ais.Models
{
    internal class AisVesselGraphicEventArgs : EventArgs
    {
        public static implicit operator AisVesselGraphicEventArgs(AisStaticConfig value)
        {
            return new AisVesselGraphicEventArgs(value);
        }

        public static explicit operator AisStaticConfig(AisVesselGraphicEventArgs e)
        {
            return e.AisStaticConfig;
        }

        public AisVesselGraphicEventArgs(AisStaticConfig value)
        {
            AisStaticConfig = value;
        }

        /// <summary>
        /// The setter is private, so the config is fixed at construction.
        /// </summary>
        public AisStaticConfig AisStaticConfig { get; private set; }
    }
}
