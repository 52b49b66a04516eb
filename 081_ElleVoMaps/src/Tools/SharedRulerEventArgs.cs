/*
 * Event arguments carrying one SharedRuler; the implicit conversion lets a ruler be passed
 * directly as event arguments, as SharedTools does when raising RulerAdded and RulerRemoved.
 */
using System;

namespace ElleVo.Maps.Tools
{
    internal class SharedRulerEventArgs : EventArgs
    {
        public static implicit operator SharedRulerEventArgs(SharedRuler value)
        {
            return new SharedRulerEventArgs(value);
        }

        public static explicit operator SharedRuler(SharedRulerEventArgs e)
        {
            return e.SharedRuler;
        }

        public SharedRulerEventArgs(SharedRuler value)
        {
            SharedRuler = value;
        }

        public SharedRuler SharedRuler
        {
            get;
            private set;
        }
    }
}
