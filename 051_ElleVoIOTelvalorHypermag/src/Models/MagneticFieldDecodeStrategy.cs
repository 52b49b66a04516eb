using System;
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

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

        protected static TimeSpan LatencyFromMessageTime(TimeSpan systemTime, TimeSpan utcTimeOfDay)
        {
            return NmeaSentence.LatencyFromMessageTime(systemTime, utcTimeOfDay);
        }
    }
}
