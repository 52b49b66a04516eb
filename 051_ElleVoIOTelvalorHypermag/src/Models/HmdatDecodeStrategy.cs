using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Plot;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    internal class HmdatDecodeStrategy : MagneticFieldDecodeStrategy
    {
        internal const string MessageType = "HMDAT";

        public HmdatDecodeStrategy(HypermagDevice hypermagDevice, int sensorCount = 4)
            : base(hypermagDevice, MessageType, typeof(HmdatDataSentence), sensorCount)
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
            HmdatDataSentence dataSentence = new HmdatDataSentence(systemTime, fields, null);
            dataSentence.Latency = HypermagDevice.Config.UseMessageTime
                ? LatencyFromMessageTime(systemTime, dataSentence.MessageUtc)
                : HypermagDevice.Config.Latency;

            for (int i = 0; i < dataSentence.SensorsData.Count; i++)
            {
                SensorData sensorData = dataSentence.SensorsData[i];

                // As in HmstkDecodeStrategy: only complete readings are published, remapped
                // through the active-sensor list.
                if (sensorData.X.IsValid
                    && sensorData.Y.IsValid
                    && sensorData.Z.IsValid
                    && sensorData.Total.IsValid)
                {
                    int sensor = i;
                    List<int> activeSensors = HypermagDevice.Config.ActiveSensors;
                    if (activeSensors != null
                        && activeSensors.Count > i
                        && dataSentence.SensorsData.Count > activeSensors[i])
                    {
                        sensor = activeSensors[i];
                    }

                    if (sensor >= 0 && sensor < MagneticFieldDataSources.Count)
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

            NotifyNewDataSentence(dataSentence);

            return true;
        }
    }
}
