/*
 * Bit flags marking which results of a calculation are valid; the values are powers of two, so
 * they combine.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.MathEx;
using MathNet.Numerics.LinearAlgebra;
using System;

namespace ElleVo.ConnectionService.DitGo.Models
{
    [Flags]
    public enum CalculationStateFlags
    {
        None = 0, 
        CountValid = 1, 
        SpeedValid = 2, 
        NextCableBodyValid = 4,
        PreviousCableBodyValid = 8,
    }
}
