/*
 * Enumerates named quantities: chainage and layback, payout, stage and step name, vessel position,
 * then tension, arc, coordinates and angles at both ends of the pipe and of the wire, touchdown
 * and on-bottom values, structure position and seabed depth.
 */
namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Members take implicit values in declaration order, Kp being 0 and SeabedDepth 48, so
    /// inserting one shifts every later value.
    /// </summary>
    internal enum LF
    {
        Kp,
        Layback,
        TotalPipePayout,
        Stage,
        StepName,
        VslX,
        VslY,
        VslZ,
        PipeEndATension,
        PipeEndAArc,
        PipeEndAX,
        PipeEndAY,
        PipeEndAZ,
        PipeEndAAzimuth,
        PipeEndADeclination,
        PipeEndAGamma,
        PipeEndBTension,
        PipeEndBArc,
        PipeEndBX,
        PipeEndBY,
        PipeEndBZ,
        PipeEndBAzimuth,
        PipeEndBDeclination,
        PipeEndBGamma,
        TdArcLength,
        TdX,
        TdY,
        TdZ,
        OnBottomLength,
        WireEndATension,
        WireEndAArc,
        WireEndAX,
        WireEndAY,
        WireEndAZ,
        WireEndAAzimuth,
        WireEndADeclination,
        WireEndAGamma,
        WireEndBTension,
        WireEndBArc,
        WireEndBX,
        WireEndBY,
        WireEndBZ,
        WireEndBAzimuth,
        WireEndBDeclination,
        WireEndBGamma,
        StructureX,
        StructureY,
        StructureZ,
        SeabedDepth,
    }
}
