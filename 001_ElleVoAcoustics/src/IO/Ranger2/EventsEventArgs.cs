/*
 * Carries a list of Event objects as event data. A bare list converts to it implicitly and back by
 * an explicit cast. Handlers see the same list instance the raiser passed in.
 */
namespace ElleVo.Acoustics.IO.Ranger2
{
    using System;
    using System.Collections.Generic;

    public class EventsEventArgs : EventArgs
    {
        public static implicit operator EventsEventArgs(List<Event> value)
        {
            return new EventsEventArgs(value);
        }

        public static explicit operator List<Event>(EventsEventArgs e)
        {
            return e.Events;
        }

        public EventsEventArgs(List<Event> value)
        {
            Events = value;
        }

        public List<Event> Events { get; private set; } 
    }
}
