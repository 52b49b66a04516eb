/*
 * Tracks whether a comparable value has crossed a limit and raises an event only when that alarm
 * state flips. Alarm<T> keeps the last value given to TestValue and compares it with Limit
 * according to its Min or Max type. It assigns the result to IsInAlarm, whose setter calls
 * OnAlarmStateChanged, which sends the value and limit to subscribers in an AlarmEventArgs<T>. The
 * non-generic AlarmEventArgs carries the same data as doubles, but Alarm<T> does not raise it.
 */
using System;
using System.Globalization;

namespace ElleVo.Common
{
    public class AlarmEventArgs : EventArgs
    {
        public AlarmEventArgs(bool isInAlarm)
        {
            IsInAlarm = isInAlarm;
        }
        public string Name
        {
            get;set;
        }
        public bool IsInAlarm
        {
            get;
            // The state is fixed by the constructor; only derived classes can change it
            // afterwards.
            protected set;
        }

        public double CurrentValue { get; set; }
        public double Limit { get; set; }

        public override string ToString()
        {
            // A Name of "Level" that is in alarm gives "Level True"; a null Name leaves only the
            // leading space and the flag.
            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Name, IsInAlarm.ToString());
        }
    }

    /// <summary>
    /// Typed twin of AlarmEventArgs; this is the type that Alarm&lt;T&gt; raises.
    /// </summary>
    public class AlarmEventArgs<T> : EventArgs
    {
        public AlarmEventArgs(bool isInAlarm)
        {
            IsInAlarm = isInAlarm;
        }
        public string Name
        {
            get; set;
        }
        public bool IsInAlarm
        {
            get;
            protected set;
        }

        public T CurrentValue { get; set; }
        public T Limit { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Name, IsInAlarm.ToString());
        }
    }

    public class Alarm<T> where T : IComparable
    {
        public enum LimitType
        {
            Min,
            Max
        }

        private readonly LimitType limitType;
        /// <summary>
        /// Last value passed to TestValue, copied into the event args; it stays default(T) until
        /// the first test.
        /// </summary>
        private T value;

        public Alarm(LimitType limitType)
        {
            this.limitType = limitType;
        }

        public string Name
        {
            get; set;
        }

        /// <summary>
        /// Starts false, so a first TestValue that does not trip raises no event.
        /// </summary>
        private bool isInAlarm = false;
        public T Limit
        {
            get; set;
        }

        public bool IsInAlarm
        {
            get
            {
                return isInAlarm;
            }
            set
            {
                // Only a real change raises the event, so repeated tests in the same state stay
                // silent; setting IsInAlarm directly also raises it.
                if (value != isInAlarm)
                {
                    isInAlarm = value;
                    OnAlarmStateChanged(isInAlarm);
                }
            }
        }

        public void TestValue(T value)
        {
            // Stored before the comparison so that a handler fired from this call sees the value
            // that caused the change.
            this.value = value;

            // A negative result means below Limit, zero means equal and positive means above; if
            // Limit was never set, it is default(T).
            int result = value.CompareTo(Limit);

            switch (limitType)
            {
                case LimitType.Min:
                    // Equality counts as an alarm for a minimum: with Limit 10, value 10 trips and
                    // 10.1 clears.
                    if (result <= 0)
                    {
                        IsInAlarm = true;
                    }
                    else
                    {
                        IsInAlarm = false;
                    }
                    break;
                case LimitType.Max:
                    // For a maximum, any value at or above Limit trips: with Limit 10, 10 trips
                    // and 9.9 clears.
                    if (result >= 0)
                    {
                        IsInAlarm = true;
                    }
                    else
                    {
                        IsInAlarm = false;
                    }
                    break;
            }       
        }

        public event EventHandler<AlarmEventArgs<T>> AlarmStateChanged;
        protected virtual void OnAlarmStateChanged(bool isInAlarm)
        {
            // Copied into a local so that a handler unsubscribing between the null check and the
            // call cannot make it null.
            var handler = AlarmStateChanged;
            if (handler != null)
            {
                // Name is not copied, so args.Name stays null for subscribers.
                var args = new AlarmEventArgs<T>(isInAlarm) { CurrentValue = value, Limit = Limit };
                handler(this, args);
            }
        }
    }
}
