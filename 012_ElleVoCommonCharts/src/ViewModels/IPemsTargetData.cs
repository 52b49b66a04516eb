/*
 * A named target with range, bearing and X and Y lengths, settable PriorityIndex and Vintage,
 * double forms of range, bearing and reverse bearing, and an IsValid check.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IPemsTargetData
    {
        string Name { get; }
        Length Range { get; }
        Angle Bearing { get; }
        Length X { get; }
        Length Y { get; }
        int PriorityIndex { get; set; }
        double Vintage { get; set; }

        double BearingValue { get; }
        double RangeValue { get; }
        double ReverseBearingValue { get; }

        bool IsValid();
    }
}
