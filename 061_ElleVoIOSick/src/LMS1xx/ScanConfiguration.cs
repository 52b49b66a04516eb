/*
 * Plain settings holders for the LMS1xx scan frequency and resolution, output angle range, output
 * data format and filters. Only ScanOutputRange applies a rule when values are set: both angles
 * are passed through MathHelpers.Clamp with bounds of -45 and 225. ScanOutputDataFormat derives
 * its channel flags from two booleans instead of storing them.
 */
using System;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.Sick.LMS1xx
{
    class ScanConfig
    {
        public ScanConfig()
        {
            // A new configuration starts at Freq25 and Res50 until set otherwise.
            ScanFrequency = ScanFreq.Freq25;
            ScanResolution = ScanRes.Res50;
        }

        public ScanFreq ScanFrequency { get; set; }
        public ScanRes ScanResolution { get; set; }
    }

    class ScanOutputRange
    {
        /// <summary>
        /// Bounds used by both angle setters, so every stored angle comes from the clamp.
        /// </summary>
        private const int MinAngle = -45;
        private const int MaxAngle = 225;

        private int startAngle;
        private int stopAngle;

        public ScanOutputRange()
        {
            // The defaults go through the clamping setters; nothing checks that StartAngle stays
            // below StopAngle.
            StartAngle = 0;
            StopAngle = 90;
        }

        public int StartAngle
        {
            get { return startAngle; }
            set { startAngle = MathHelpers.Clamp(value, MinAngle, MaxAngle); }
        }

        public int StopAngle
        {
            get { return stopAngle; }
            set { stopAngle = MathHelpers.Clamp(value, MinAngle, MaxAngle); }
        }
    }
    class ScanOutputDataFormat
    {
        public bool IsChannel1Enabled { get; set; }
        public bool IsChannel2Enabled { get; set; }

        public OutputChannels OutputChannels
        {
            // Rebuilt on every read: both channels enabled gives Channel1 | Channel2, and neither
            // gives None; there is no setter, so only the booleans change it.
            get
            {
                var outputChannels = OutputChannels.None;
                if (IsChannel1Enabled)
                {
                    outputChannels |= OutputChannels.Channel1;
                }

                if (IsChannel2Enabled)
                {
                    outputChannels |= OutputChannels.Channel2;
                }

                return outputChannels;
            }
        }

        public bool IsRemissionEnabled { get; set; }
        public RemisionResolution RemisionResolution { get; set; }
        public bool IsEncoderEnabled { get; set; }
        public bool IsDeviceNameEnabled { get; set; }
        public bool IsTimeEnabled { get; set; }
        public UInt16 OutputRate { get; set; }
    }

    class ParticleFilterConfig
    {
        public bool IsEnabled { get; set; }
    }

    class MeanFilterConfig
    {
        public bool IsEnabled { get; set; }
        public UInt16 NumberOfScans { get; set; }
    }

    class Nto1FilterConfig
    {
        public bool IsEnabled { get; set; }
    }

    class FogFilterConfig
    {
        public bool IsEnabled { get; set; }
    }
}
