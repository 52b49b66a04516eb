/*
 * Carries a list of Alarm objects as event data. The implicit conversion wraps a bare list and the
 * explicit cast unwraps it. The list is held by reference, not copied.
 */
namespace ElleVo.Acoustics.IO.Ranger2
{
    using System;
    using System.Collections.Generic;

    public class AlarmsEventArgs : EventArgs
    {
        public static implicit operator AlarmsEventArgs(List<Alarm> value)
        {
            return new AlarmsEventArgs(value);
        }

        public static explicit operator List<Alarm>(AlarmsEventArgs e)
        {
            return e.Alarms;
        }

        public AlarmsEventArgs(List<Alarm> value)
        {
            Alarms = value;
        }

        public List<Alarm> Alarms { get; private set; }
    }
}
