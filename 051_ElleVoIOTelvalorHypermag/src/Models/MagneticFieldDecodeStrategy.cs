using System;
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Plot;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    /// <summary>
    /// Base of the Hypermag message strategies: one magnetic field data source for each sensor,
    /// hung under the strategy's own data source. Each source carries the device as its TELVALOR
    /// control interface, so a connection reading a sensor can send commands to the device.
    /// </summary>
    internal abstract class MagneticFieldDecodeStrategy : DataSentenceStrategy
    {
        protected MagneticFieldDecodeStrategy(HypermagDevice hypermagDevice, string category, Type dataSentenceType, int sensorCount)
            : base(hypermagDevice, category, dataSentenceType)
        {
            HypermagDevice = hypermagDevice;
            UpdateSensorCount(sensorCount);
        }

        public HypermagDevice HypermagDevice { get; }

        /// <summary>
        /// Index i holds the source of sensor i.
        /// </summary>
        public List<ControllableDataSource<MagneticFieldObservation, ITelvalorControl>> MagneticFieldDataSources { get; }
            = new List<ControllableDataSource<MagneticFieldObservation, ITelvalorControl>>();

        /// <summary>
        /// Adds sources up to the count or removes those above it. The sources' ids come from the
        /// strategy id and the sensor index, so a sensor keeps its source id across sessions.
        /// </summary>
        public void UpdateSensorCount(int sensorCount)
        {
            while (MagneticFieldDataSources.Count < sensorCount)
            {
                int index = MagneticFieldDataSources.Count;
                MagneticFieldDataSources.Add(ControllableDataSource<MagneticFieldObservation, ITelvalorControl>.Create(
                    HypermagDevice, DataSource, $"Sensor{index}", $"Sensor {index + 1}"));
            }

            while (MagneticFieldDataSources.Count > Math.Max(sensorCount, 0))
            {
                var source = MagneticFieldDataSources[MagneticFieldDataSources.Count - 1];
                MagneticFieldDataSources.RemoveAt(MagneticFieldDataSources.Count - 1);
                DataSource.RemoveChild(source);
                source.Dispose();
            }
        }

        /// <summary>
        /// Publishes each sensor's reading of a sentence to its source and passes the sentence on.
        /// </summary>
        protected void PublishSensorsData(DataSentence dataSentence, IList<SensorData> sensorsData)
        {
            for (int i =0; i<sensorsData.Count; i++)
            {
                SensorData sensorData = sensorsData[i];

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
                        && sensorsData.Count > activeSensors[i])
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
        }

        protected static TimeSpan LatencyFromMessageTime(TimeSpan systemTime, TimeSpan utcTimeOfDay)
        {
            return NmeaSentence.LatencyFromMessageTime(systemTime, utcTimeOfDay);
        }
    }
}
