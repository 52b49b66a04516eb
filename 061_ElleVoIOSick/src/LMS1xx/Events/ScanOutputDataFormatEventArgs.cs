/*
 * Carries a ScanOutputDataFormat as event data. OutputDataFormatViewModel receives it and
 * refreshes its echo, remission and interval fields from it. The implicit conversion passes
 * through the constructor, so a null format throws ArgumentNullException.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class ScanOutputDataFormatEventArgs : EventArgs
    {
        public static implicit operator ScanOutputDataFormatEventArgs(ScanOutputDataFormat scanOutputDataFormat)
        {
            return new ScanOutputDataFormatEventArgs(scanOutputDataFormat);
        }

        /// <summary>
        /// Reads the wrapped format back; a null args instance throws NullReferenceException.
        /// </summary>
        public static explicit operator ScanOutputDataFormat(ScanOutputDataFormatEventArgs e)
        {
            return e.ScanOutputDataFormat;
        }

        public ScanOutputDataFormatEventArgs(ScanOutputDataFormat scanOutputDataFormat)
        {
            if (scanOutputDataFormat == null)
            {
                throw new ArgumentNullException();
            }

            this.ScanOutputDataFormat = scanOutputDataFormat;
        }

        public ScanOutputDataFormat ScanOutputDataFormat { get; private set; }
    }
}
