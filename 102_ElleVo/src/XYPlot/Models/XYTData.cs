/*
 * Keeps a rolling window of x/y samples, each stamped with an age in seconds, plus two small
 * record types used by the plots. AddPoint turns each wall-clock time into seconds since TimeBase
 * and drops the oldest samples lying more than MaxAge behind the new one. It then appends the
 * sample, and once the age passes 60 it shifts every stored age so the newest is zero and moves
 * TimeBase to the new time. GetXyt reads back the newest sample.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace XYPlot.Models
{
    public class XytList : List<Xyt>
    {

        private string name;
        private double maxAge;
        private float newestAge;
        private DateTime timeBase;

        public XytList()
        {
            // MaxAge defaults to 60 s. TimeBase starts at DateTime.MinValue, which AddPoint treats
            // as not yet set and replaces with the first sample's time.
            maxAge = 60.0; // 1 min // time in seconds.
            timeBase = DateTime.MinValue;
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public double MaxAge
        {
            get
            {
                return maxAge;
            }

            set
            {
                maxAge = value;
            }
        }

        public float NewestAge
        {
            get
            {
                return newestAge;
            }

            set
            {
                newestAge = value;
            }
        }

        /// <summary>
        /// Copies the last-added sample into the ref arguments; on an empty list it returns false
        /// and leaves them unchanged.
        /// </summary>
        public bool GetXyt(ref float x, ref float y, ref float dt)
        {
            if (Count == 0)
            {
                return false;
            }
            x = this[Count - 1].x;
            y = this[Count - 1].y;
            dt = this[Count - 1].age;
            return true;
        }

        public DateTime TimeBase
        {
            get
            {
                return timeBase;
            }

            set
            {
                timeBase = value;
            }
        }

        public void AddPoint(float x, float y, DateTime sysTime)
        {
            if (timeBase == DateTime.MinValue)
            {
                timeBase = sysTime;
            }
            TimeSpan interval;
            interval = sysTime - timeBase;
            float age = (float)interval.TotalSeconds;
            // Trims from the front, where the oldest sample sits; e.g. with MaxAge 60, a new age
            // of 75 and a front age of 10, the span is 65 > 60 so the front goes.
            while ((Count > 0) && (age - this[0].age) > maxAge)
            {
                RemoveAt(0);
            }
            Add(new Xyt(x, y, age));
            // After rebasing, the stored ages are zero or negative, so the trim above still
            // measures true spans against later ages counted from the new TimeBase.
            if (age > 60)
            {
                foreach (var xyt in this)
                {
                    xyt.age -= age;
                }
                timeBase = sysTime;
            }
        }

     }

    public class TimePoint
    {
        public DateTime time;
        public Point point;
        public bool gated;
    }

    public class Xyt
    {
        public float x;
        public float y;
        public float age;
        public Xyt()
        {
            
        }
        public Xyt(float x, float y, float age)
        {
            this.x = x;
            this.y = y;
            this.age = age;
        }
    }
}
