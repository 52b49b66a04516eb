/*
 * Carries an Nto1FilterConfig as event data; the implicit conversion lets the config itself be
 * passed as the event argument. A null config throws ArgumentNullException from the constructor,
 * including when it arrives through that conversion.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx.Events
{
    class Nto1FilterConfigEventArgs : EventArgs
    {
        public static implicit operator Nto1FilterConfigEventArgs(Nto1FilterConfig value)
        {
            return new Nto1FilterConfigEventArgs(value);
        }

        public static explicit operator Nto1FilterConfig(Nto1FilterConfigEventArgs e)
        {
            return e.Nto1FilterConfig;
        }

        public Nto1FilterConfigEventArgs(Nto1FilterConfig value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            this.Nto1FilterConfig = value;
        }

        public Nto1FilterConfig Nto1FilterConfig { get; private set; }
    }
}
