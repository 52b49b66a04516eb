/*
 * Carries an age as a TimeSpan to event handlers; only derived classes can change it after
 * construction.
 */
#region Using Directives

using System;

#endregion

namespace ElleVo.Vehicles.Events
{
    //---------------------------------------------------------
    public class VehicleAgedEventArgs : EventArgs
    {
        public VehicleAgedEventArgs(TimeSpan age)
        {
            Age = age;
        }

        public TimeSpan Age { get; protected set; }
    }
}
