/*
 * Pressure units, numbered from 0 in declaration order. Inserting or reordering a member therefore
 * changes the numeric value of every member after it. The enum holds names only, and no conversion
 * factors are defined here.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum PressureUnit
    {
        /// <summary>
        /// PA is 0, so it is the value of any PressureUnit that has not been set.
        /// </summary>
        PA,
        HPA,
        
        AT,
        ATM,
        BAR,

        CMH2O,

        DYNEPCM2,

        GPA,

        HBAR,

        INH2O392F,
        INH2O60F,
        INHG32F,
        INHG60F,       

        KGFPCM2,
        KGFPMM2,
        KNPM2,
        KPA,

        KPSI,

        LBF100FT2,        
        LBFPFT2,
        LBFPFT100,
        lbfin2,

        MBAR,
        DBAR,

        MMHG,

        milliPa,
        MegaPa,

        Mpsi,

        Nm2,
        Nmm2,

        PaGauge,

        pPa,
        psf,
        PSI,
        psia,
        psig,

        tonfUKft2,
        tonfUSft2,
        tonfUSin2,
        torr,
        ubar,
        umHg0C,
        uPa,
        upsi
    }
}
