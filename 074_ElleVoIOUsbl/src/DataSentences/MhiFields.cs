/*
 * Names the field positions of a PSIMMHI sentence, counted from the first value after the tag
 * rather than from the tag itself. In the sample, index 4 falls on the A read as OperationalStatus
 * and index 5 falls on the date. Each latitude and longitude spans three fields: a hemisphere
 * letter, degrees and minutes. These come in a first position block, an ROV block and a third
 * target block, followed by the hydrophone readings. No length member is declared; the last index,
 * 48, implies 49 fields.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    /// <summary>
    /// $PSIMMHI,1,1,0,0,A,2013-05-26,16:52:40.440,N,65,40.486787,W,023,45.508411,0,0,599,N,65,40.349641,W,023,45.403634,
    /// -10.753,335.300,17.820,61.236060,100,-0.450,-2.494,10.598,20.490
    /// </summary>
    internal enum MhiFields
    {
        HydrophoneRisingStatus = 0,
        HydrophoneDescentStatus = 1,
        Header3 = 2,
        Header4 = 3,
        OperationalStatus = 4,
        Date = 5,
        Time = 6,
        Lat1Hemisphere = 7,
        Lat1Deg = 8,
        Lat1Minutes = 9,
        Lon1Hemisphere = 10,
        Lon1Deg = 11,
        Lon1Minutes = 12,
        RovGps2TargetType = 13,
        Gps2MeasurementSystemType = 14,
        RovGps2Status = 15,
        X = 16,
        Y = 17,
        Z = 18,
        RovGps2LatHemisphere = 19,
        RovGps2Lat2Deg = 20,
        RovGps2Lat2Minutes = 21,
        RovGps2Lon2Hemisphere = 22,
        RovGps2Lon2Deg = 23,
        RovGps2Lon2Minutes = 24,
        RovDepth = 25,
        RovAzimuth = 26,
        RovSlantRange = 27,
        RovSNR = 28,
        Gps3TargetType = 29,
        Gps3MeasurementSystemType = 30,
        Gps3Status = 31,
        Gps3X = 32,
        Gps3Y = 33,
        Gps3Z = 34,
        Gps3LatHemisphere = 35,
        Gps3LatDeg = 36,
        Gps3LatMinutes = 37,
        Gps3LonHemisphere = 38,
        Gps3LonDeg = 39,
        Gps3LonMinutes = 40,
        Gps3Depth = 41,
        Gps3Azimuth = 42,
        Gps3SlantRange = 43,
        Gps3SNR = 44,
        HydrophoneRoll = 45,
        HydrophonePitch = 46,
        HydrophoneDepth = 47,
        HydrophoneWaterTemp = 48,
    }
}
