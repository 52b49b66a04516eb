/*
 * Names the four kinds of GNSS strategy, one for each device family that has its own namespace of
 * protocol types.
 */
using System.ComponentModel.Composition;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Angle;
using ElleVo.Geodetics.Mathematics;
using ElleVo.IODevice;
using Caliburn.Micro;
using ElleVo.IO.Gnss.ViewModels;

namespace ElleVo.IO.Gnss
{
    internal enum GnssStrategyType
    {
        WesternGecoTrinav,
        SymmetricomXli,
        MHI,
        WRN6,
    }
}
