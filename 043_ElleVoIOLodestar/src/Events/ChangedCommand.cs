/*
 * Lists the nineteen groups of commands that a change can be reported for, from PortCommands to
 * TrigCommands. No member has an explicit value, so each one is numbered by its position from
 * zero. Reordering or inserting members changes the numbers of every member after that point.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.IODevice.Events;
using ElleVo.Common;
using I = System.Int32;
using UI = System.UInt32;
using D = System.Double;
using DD = System.Decimal;
using S = System.String;
using B = System.Boolean;
using US = System.UInt16;
using ElleVo.Geodetics;
using ElleVo.Common.Services;

namespace ElleVo.IO.Lodestar.Events
{
    public enum ChangedCommand
    {
        PortCommands,
        EngineeringCommands,
        SystemCommands,
        GyroCompassCommands,
        OutputCommands,
        InputCommands,
        LogCommands,
        InsCommands,
        TimeSystemCommands,
        PressureSensorCommands,
        GpsCommands,
        ZeroMeanDepthCommands,
        UsblCommands,
        SUsblCommands,
        DvlCommands,
        SvsCommands,
        ImuCommands,
        LblCommands,
        TrigCommands
    }
}
