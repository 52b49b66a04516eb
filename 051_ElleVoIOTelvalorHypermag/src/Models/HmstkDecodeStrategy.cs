using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Plot;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    internal class HmstkDecodeStrategy : MagneticFieldDecodeStrategy
    {
        internal const string MessageType = "HMSTK";

        
        public HmstkDecodeStrategy(HypermagDevice hypermagDevice, int sensorCount = 4)
            :base(hypermagDevice, MessageType, typeof(HmdatDataSentence), sensorCount)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return null;
        }

        public override void FromXElement(XElement element)
        {

        }

        public bool Decode(TimeSpan systemTime, string[] fields)
        {
            HmcomDataSentence dataSentence = new HmcomDataSentence(systemTime, fields, null);
            dataSentence.Latency = HypermagDevice.Config.UseMessageTime 
                ? LatencyFromMessageTime(systemTime, dataSentence.MessageUtc) 
                : HypermagDevice.Config.Latency;

            
            for (int i =0; i<dataSentence.SensorsData.Count; i++)
            {
                SensorData sensorData = dataSentence.SensorsData[i];

                // A reading is published only if all three axes and the total are valid. A partial
                // reading is dropped for that sensor.
                if (sensorData.X.IsValid
                    && sensorData.Y.IsValid
                    && sensorData.Z.IsValid
                    && sensorData.Total.IsValid)
                {
                    int sensor = i;
                    List<int> activeSensors = HypermagDevice.Config.ActiveSensors;
                    // Slot i is remapped only when the active-sensor list has an entry for it and
                    // that entry is below the sensor count in this sentence. Otherwise the slot's
                    // own position is used. For example, with [2,0] and four readings, reading 0
                    // goes to source 2, reading 1 to source 0, and readings 2 and 3 keep their own
                    // index.
                    if (activeSensors != null
                        && activeSensors.Count > i 
                        && dataSentence.SensorsData.Count > activeSensors[i])
                    {
                        sensor = activeSensors[i];
                    }
                    
                    // A negative mapped index or one beyond the configured sources drops the
                    // reading instead of throwing.
                    if (sensor >=0 && sensor < MagneticFieldDataSources.Count)
                    {
                        MagneticFieldDataSources[sensor].Publish(
                            new MagneticFieldObservation(
                                dataSentence.ActualSystemTime,
                                sensorData.X,
                                sensorData.Y,
                                sensorData.Z));
                    }
                }
            }

            // The sentence is passed on even when no reading was published.
            NotifyNewDataSentence(dataSentence);

            return true;
        }
    }
}
