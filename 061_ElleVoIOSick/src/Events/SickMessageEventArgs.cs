/*
 * Wraps a SickMessage as event data, so a message can be raised directly as the event argument and
 * cast back out. Both directions go through the constructor or the property, so a null message
 * given to the implicit conversion throws ArgumentNullException.
 */
using ElleVo.IO.Sick.Core;
using System;

namespace ElleVo.IO.Sick.Events
{
    class SickMessageEventArgs : EventArgs
    {
        public static implicit operator SickMessageEventArgs(SickMessage sickMessage)
        {
            return new SickMessageEventArgs(sickMessage);
        }

        public static explicit operator SickMessage(SickMessageEventArgs e)
        {
            return e.SickMessage;
        }

        public SickMessageEventArgs(SickMessage sickMessage)
        {
            if (sickMessage == null)
            {
                throw new ArgumentNullException();
            }

            this.SickMessage = sickMessage;
        }

        public SickMessage SickMessage { get; private set; }
    }
}
