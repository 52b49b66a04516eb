/*
 * Carries a ScanOutputRange as event data. OutputDataFormatViewModel receives it and copies the
 * start and stop angles. A null range throws ArgumentNullException in the constructor, also when
 * it comes through the implicit conversion.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class ScanOutputRangeEventArgs : EventArgs
    {
        public static implicit operator ScanOutputRangeEventArgs(ScanOutputRange scanOutputRange)
        {
            return new ScanOutputRangeEventArgs(scanOutputRange);
        }

        public static explicit operator ScanOutputRange(ScanOutputRangeEventArgs e)
        {
            return e.ScanOutputRange;
        }

        public ScanOutputRangeEventArgs(ScanOutputRange scanOutputRange)
        {
            if (scanOutputRange == null)
            {
                throw new ArgumentNullException();
            }

            this.ScanOutputRange = scanOutputRange;
        }

        public ScanOutputRange ScanOutputRange { get; private set; }
    }
}
