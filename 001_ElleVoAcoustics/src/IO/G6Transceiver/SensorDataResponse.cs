using System;
using System.Linq;
using System.Collections.Generic;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class SensorDataResponse : G6TransceiverResponse
    {
        public SensorDataResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            SensorData = new List<SensorData>();
            var utc = TimeController.UtcFromSystem(systemTime);
            // Same address rule as the other replies: text after the last colon of the first
            // field; an empty list throws.
            Address = parameterList.First().Field.Split(':').Last();

            /* 
             SNF 
             T 
             PR 
             INC 
             SV,1502.5,MU,1511.0,SG,1477.5
             HRP 
             */

            foreach (var parameter in parameterList)
            {
                // $T       Supplied if the T parameter is included in the SENSOR(SNF) command and the beacon
                //          supports a temperature sensor.  Shows temperature calibrated from the internal
                //          temperature sensor
                if (parameter.Field.StartsWith("T"))
                {
                    // "T" is tested first, so any field beginning with T is read as temperature; a
                    // new sensor code starting with T must be checked before this branch.
                    SensorData.Add(new TemperatureData(utc, parameter, Address));
                }

                // $P       Supplied if the P parameter is included in the SENSOR(SNF) command and the beacon
                //          supports a pressure sensor. Shows pressure calibrated from the internal pressure
                //          sensor (BasetimeRequests)
                else if (parameter.Field.StartsWith("PR"))
                {
                    SensorData.Add(new PressureData(utc, parameter, Address));
                }

                // $A,$B    Supplied if the I parameter is included in the SENSORS(SNF) command and the
                //          beacon has a tilt sensor.  This field contains two hexadecimal numbers, $A and
                //          $B which give the tilt calibrated from the internal tilt sensor. Multiply $A by 90
                //          to obtain the beacon pitch in degrees and $B by 180 to obtain the beacon roll in
                //          degrees. (SENSOR)
                else if (parameter.Field.StartsWith("INC"))
                {
                    SensorData.Add(new InclinationData(utc, parameter, Address));
                }
                else if (parameter.Field.StartsWith("SV"))
                {
                    SensorData.Add(new SoundVelocityData(utc, parameter, Address));
                }
                else if (parameter.Field.StartsWith("HRP"))
                {
                    SensorData.Add(new HeadingRollPitchData(utc, parameter, Address));
                }
            }

            // True when at least one reading has a sensor error; an empty reply gives false.
            HasErrors = SensorData.Where(s => s.Error != SensorError.None).Count() > 0;
        }

        public string Address { get; private set; }

        /// <summary>
        /// Flag to indicate if any sensor data response value has errors
        /// </summary>
        public bool HasErrors { get; private set; }

        /// <summary>
        /// Will return the error of the first sensor in error
        /// </summary>
        public SensorError Error
        {
            get
            {
                if (HasErrors)
                {
                    // Returns the first error in list order, which is the order the fields arrived
                    // in.
                    return SensorData.Where(s => s.Error != SensorError.None).First().Error;
                }
                return SensorError.None;
            }
        }

        public List<SensorData> SensorData { get; private set; }
    }
}
