using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum MagneticFieldUnit
    {
        /// <summary>
        /// 10e0-Prefix
        /// </summary>
        Tesla = 0,

        /// <summary>
        /// 10e-3-Prefix
        /// </summary>
        MilliTesla,

        /// <summary>
        /// 10e-6-Prefix
        /// </summary>
        MicroTesla,

        /// <summary>
        /// 10e-9-Prefix
        /// </summary>
        NanoTesla,

        /// <summary>
        /// 10e-12-Prefix
        /// </summary>
        PicoTesla,

        /// <summary>
        /// 10e3-Prefix
        /// </summary>
        KiloTesla,

        /// <summary>
        /// 10e6-Prefix
        /// </summary>
        MegaTesla,

        /// <summary>
        /// Commonly used and outdated CGS unit, which is not SI conform.
        /// Good to check in data, but shouldn't really be used.
        /// 1 Gauss = 10e-4 * Tesla
        /// </summary>
        Gauss,

        /// <summary>
        /// Commonly used and outdated CGS unit, which is not SI conform.
        /// Good to check in data, but shouldn't really be used.
        /// 1 MilliGauss = 10e-7 * Tesla
        /// </summary>
        MilliGauss,

        /// <summary>
        /// Commonly used and outdated CGS unit, which is not SI conform.
        /// Good to check in data, but shouldn't really be used.
        /// 1 MicroGauss = 10e-10 * Tesla
        /// </summary>
        MicroGauss,

        /// <summary>
        /// Commonly used and outdated CGS unit, which is not SI conform.
        /// Good to check in data, but shouldn't really be used.
        /// 1 NanoGauss = 10e-13 * Tesla
        /// </summary>
        NanoGauss,
    }
}
