using System;
using System.Globalization;
using System.Linq;
using System.Text;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Sensor data request (command SENS). This will trigger an immediate single
    /// measurement of each of the specified sensors. If no sensor is specified, the
    /// return should be an empty SENS (SNF) record.
    /// </summary>
    public class RequestSensorData : G6TransceiverRequest
    {
        /// <summary>
        /// Interface for requesting transceiver sensor reading
        /// </summary>
        /// <param name="sensorType">Sensors to read</param>
        public RequestSensorData(SensorType? sensorType = null)
        {
            // A null sensor type sends a bare SENS with no sensor list.
            SensorType = sensorType;
        }

        /// <summary>
        /// Interface for requesting transmitter sensor readings
        /// </summary>
        /// <param name="beacon">Target Compatt</param>
        /// <param name="sensorType">Sensors to read</param>
        public RequestSensorData(Compatt6 beacon, SensorType? sensorType = null, TimeSpan? sensorTimeWait = null)
        {
            // A null beacon makes the request target the transceiver itself, since no address is
            // appended.
            Beacon = beacon;
            SensorType = sensorType;
            SensorTimeWait = sensorTimeWait;
        }

        /// <summary>
        /// Target beacon
        /// </summary>
        public Compatt6 Beacon { get; private set; }

        /// <summary>
        /// Sensors to read
        /// </summary>
        public SensorType? SensorType { get; private set; }

        /// <summary>
        /// Sensing Settle Time
        /// "If you send SWT then the beacon will power up the requested sensor(s) for 
        /// the time waited before it takes the reading"
        /// </summary>
        public TimeSpan? SensorTimeWait { get; set; }

        public override string Description => "Request sensor data";

        public override string CommandId => "SENS";

        /// <summary>
        /// Get a request string
        /// </summary>
        /// <returns>SENS request</returns>
        public override string GetRequestString()
        {
            var requestString = new StringBuilder("SENS:");
            if (Beacon != null)
            {
                // Always send source + target
                requestString.SCLAppendAddress(Beacon);
                // Wake-up tone and telemetry scheme follow the address in this order, matching the
                // other beacon-targeted requests.
                requestString.SCLAppend(Beacon.WakeUpTone);
                requestString.SCLAppend(Beacon.TelmetryScheme);
            }

            if (SensorType.HasValue)
            {
                // SWT is sent only when sensors are requested; a wait given without a sensor type
                // is dropped.
                if (SensorTimeWait.HasValue)
                {
                    // Sent in seconds using the invariant number format, so 1.5 s is always
                    // written as "1.5".
                    requestString.SCLAppendParameter("SWT", SensorTimeWait.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture));
                }

                // Each set flag adds its code in the fixed order INC, T, PR, SV, HRP, so
                // Temperature|Pressure gives ",T,PR".
                if (SensorType.Value.HasFlag(Models.SensorType.Inclination))
                {
                    requestString.Append(",INC");
                }
                if (SensorType.Value.HasFlag(Models.SensorType.Temperature))
                {
                    requestString.Append(",T");
                }
                if (SensorType.Value.HasFlag(Models.SensorType.Pressure))
                {
                    requestString.Append(",PR");
                }
                if (SensorType.Value.HasFlag(Models.SensorType.SoundVelocity))
                {
                    requestString.Append(",SV");
                }
                if (SensorType.Value.HasFlag(Models.SensorType.HeadingRollPitch))
                {
                    requestString.Append(",HRP");
                }
            }

            return requestString.ToString();
        }

        public SensorDataResponse SensorDataResponse { get; private set; }

        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Throws when the reply is of another type, so the caller must route only SENS replies
            // here.
            SensorDataResponse = response as SensorDataResponse;
            if (SensorDataResponse == null)
            {
                throw new ArgumentException();
            }
            return true;
        }

        /// <summary>
        /// Retries when there is no reply, when the reply carries a transceiver error, or when any
        /// single sensor reading reports an error.
        /// </summary>
        public override bool RequiresRetry()
        {
            /* try again if there is no response or the response had errors */
            return SensorDataResponse != null && SensorDataResponse.ResponseStatus == ResponseStatus.Good ?
                SensorDataResponse.SensorData.Count(i => i.Error != SensorError.None) > 0 : true;
        }
    }
}
