/*
 * Gives the register addresses used by the current dongle layout. The version register selects
 * which register map class interprets the dongle. Each product owns a block of six consecutive
 * registers, and the blocks start 0x32 apart. RegisterModel passes only a block's base address to
 * NavViewProduct, which reads all six at once.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// KeyLok Register Addresses
    /// </summary>
    internal class KeyLokRegisterMap
    {
        /// <summary>
        /// Read as a single register by RegisterModel.ReadMetrologyCalculator.
        /// </summary>
        public const ushort MetrologyCalculatorOptions = 0x0000;

        /// <summary>
        /// RegisterMapVersionFactory and RegisterModel read this register to choose between the
        /// version 0 and version 1 interpretations.
        /// </summary>
        public const ushort Version = 0x000A;

        /// <summary>
        /// The six entries of each block must stay contiguous and in this order: options, vehicle
        /// limit, maintenance end, then three feature words. NavViewProduct indexes its register
        /// array 0–5 in that order.
        /// </summary>
        public const ushort NavView = 0x0032;
        public const ushort NavViewVehicleLimit = 0x0033;
        public const ushort NavViewMaintenanceEnd = 0x0034;
        public const ushort NavViewFeatures1 = 0x0035;
        public const ushort NavViewFeatures2 = 0x0036;
        public const ushort NavViewFeatures5 = 0x0037;

        public const ushort RigNav = 0x0064;
        public const ushort RigNavVehicleLimit = 0x0065;
        public const ushort RigNavMaintenanceEnd = 0x0066;
        public const ushort RigNavFeatures1 = 0x0067;
        public const ushort RigNavFeatures2 = 0x0068;
        public const ushort RigNavFeatures3 = 0x0069;

        public const ushort QcView = 0x0096;
        public const ushort QcViewVehicleLimit = 0x0097;
        public const ushort QcViewMaintenanceEnd = 0x0098;
        public const ushort QcViewFeatures1 = 0x0099;
        public const ushort QcViewFeatures2 = 0x009A;
        public const ushort QcViewFeatures3 = 0x009B;

        public const ushort InfinityView = 0x00C8;
        public const ushort InfinityViewVehicleLimit = 0x00C9;
        public const ushort InfinityViewMaintenanceEnd = 0x00CA;
        public const ushort InfinityViewFeatures1 = 0x00CB;
        public const ushort InfinityViewFeatures2 = 0x00CC;
        public const ushort InfinityViewFeatures3 = 0x00CD;

        public const ushort GnssView = 0x00FA;
        public const ushort GnssViewVehicleLimit = 0x00FB;
        public const ushort GnssViewMaintenanceEnd = 0x00FC;
        public const ushort GnssViewFeatures1 = 0x00FD;
        public const ushort GnssViewFeatures2 = 0x00FE;
        public const ushort GnssViewFeatures3 = 0x00FF;

        public const ushort Pems = 0x012C;
        public const ushort PemsVehicleLimit = 0x012D;
        public const ushort PemsMaintenanceEnd = 0x012E;
        public const ushort PemsFeatures1 = 0x012F;
        public const ushort PemsFeatures2 = 0x0130;
        public const ushort PemsFeatures3 = 0x0131;

        /// <summary>
        /// A single register outside the six-register product blocks, read by
        /// RegisterModel.ReadAurora.
        /// </summary>
        public const ushort Aurora = 0x015E;
    }
}
