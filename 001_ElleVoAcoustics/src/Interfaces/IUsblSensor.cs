/*
 * Defines the contract for a USBL sensor. It exposes fixed identity and acoustic settings through
 * getters, a settable alias, and elevation and 2D geographic data sources with matching Publish
 * overloads. The sensor name constants sit in an internal class, so they can only be used inside
 * this assembly.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Interfaces
{
    internal static class SensorNamespace
    {
        public const string UsblSensor = "USBLSensor";

        public const string DepthSensor  = "DepthSensor";

        public const string  PitchRollSensor    = "PitchRollSensor";

        public const string HeadingSensor = "HeadingSensor";
    }

    public enum RangerTransponderType
    {
        WSM,

        SST,

        OBC,

        Compatt6,

        SST6,

        DPTi6,

        Marker6
    }

    public interface IUsblSensor : IUniqueName
    {
        RangerTransponderType RangerTransponderType { get; } 

        String InterrogateChannel { get; }
        
        String ReplyChannel { get; }
        
        TimeSpan TurnAroundTime { get; }

        String Code { get; }        

        /// <summary>
        /// Alias is the only member of this interface with a setter; every other property is
        /// read-only here.
        /// </summary>
        String Alias { get; set; }

        Geographic2DDataSource Geographic2DDataSource { get; }

        DataSource<ElevationObservation> ElevationDataSource { get; }

        void Publish(ElevationObservation observation);

        void Publish(Geographic2DObservation observation);
    
    }
}
