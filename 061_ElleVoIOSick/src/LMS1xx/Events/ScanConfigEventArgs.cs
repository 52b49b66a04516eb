/*
 * Carries a ScanConfig as event data. ScanConfigViewModel receives it and copies its frequency and
 * resolution into the form. The constructor rejects null, so a handler can read the property
 * without checking it.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class ScanConfigEventArgs : EventArgs
    {
        public static implicit operator ScanConfigEventArgs(ScanConfig scanConfig)
        {
            return new ScanConfigEventArgs(scanConfig);
        }

        public static explicit operator ScanConfig(ScanConfigEventArgs e)
        {
            return e.ScanConfig;
        }

        public ScanConfigEventArgs(ScanConfig scanConfig)
        {
            if (scanConfig == null)
            {
                throw new ArgumentNullException();
            }

            this.ScanConfig = scanConfig;
        }

        public ScanConfig ScanConfig { get; private set; }
    }
}
