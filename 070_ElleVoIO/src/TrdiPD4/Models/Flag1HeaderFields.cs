/*
 * Names nine header fields, valued 0 to 8; the first five match FlagHeaderFields in order,
 * followed by four velocity fields.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag1HeaderFields
    {
        Flag,
        NumberOfBins,
        NumberOfBeams,
        FirstBinForTransmission,
        LastBinForTransmission,
        EastWestWaterCurrentVelocity,
        NorthSouthWaterCurrentVelocity,
        UpDownWaterCurrentVelocity,
        ErrorVelocityOfReferenceLayer,
    }
}
