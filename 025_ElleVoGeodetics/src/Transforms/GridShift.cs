/*
 * Holds one query point in arcseconds, as latitude and as longitude positive west, together with
 * the shift found for it, optional latitude and longitude accuracies, and the name of the sub-grid
 * that produced the shift. GridShiftFile fills it in through the setters. The degree views are
 * derived from the stored seconds by dividing by 3600, and the longitude views are also negated to
 * make them positive east. The accuracy getters are guarded by availability flags that are set
 * separately from the values.
 */
using System;

namespace ElleVo.Geodetics.Transforms
{
    internal class GridShift
    {
        /// <summary>
        /// These two constants are used only by the metre conversions of the accuracies; the second
        /// one converts arcseconds to radians for the cosine.
        /// </summary>
        private static double METRE_PER_SECOND = 30.92208077590933;
        private static double RADIANS_PER_SECOND = 4.84813681109536E-6;
        /// <summary>
        /// lon is stored in arcseconds positive west, which is the opposite sign of the
        /// east-positive degree views below.
        /// </summary>
        private double lon;
        private double lat;
        private double lonShift;
        private double latShift;

        private double lonAccuracy;
        private double latAccuracy;
        /// <summary>
        /// These flags change only through SetLatAccuracyAvailable and SetLonAccuracyAvailable; the
        /// accuracy setters leave them alone, so a caller must set both the value and its flag.
        /// </summary>
        private bool latAccuracyAvailable;
        private bool lonAccuracyAvailable;

        private string subGridName;

        public double LatSeconds
        {
            get
            {
                return lat;
            }
            set
            {
                lat = value;
            }
        }

        /// <summary>
        /// The degree view is derived from the stored seconds; for example, setting 45.5 stores
        /// 163800.
        /// </summary>
        public double LatDegrees
        {
            get
            {
                return lat / 3600.0;
            }
            set
            {
                lat = value * 3600.0;
            }
        }

        public double LatShiftSeconds
        {
            get
            {
                return latShift;
            }
            set
            {
                latShift = value;
            }
        }

        public double LatShiftDegrees
        {
            get
            {
                return latShift / 3600.0;
            }
        }

        /// <summary>
        /// The shifted position is the stored latitude plus its shift, in seconds, and it is
        /// recomputed on each read.
        /// </summary>
        public double ShiftedLatSeconds
        {
            get
            {
                return lat + latShift;
            }
        }

        public double ShiftedLatDegrees
        {
            get
            {
                return (lat + latShift) / 3600.0;
            }
        }

        public bool IsLatAccuracyAvailable
        {
            get
            {
                return latAccuracyAvailable;
            }
        }
        /// <summary>
        /// The setter stores the value without marking it available, so the getter keeps throwing
        /// until SetLatAccuracyAvailable(true) has been called.
        /// </summary>
        public double LatAccuracySeconds
        {
            get
            {
                if (!latAccuracyAvailable)
                {
                    throw new InvalidOperationException("Latitude Accuracy not available");
                }
                return latAccuracy;

            }
            set
            {
                latAccuracy = value;
            }
        }

        public double GetLatAccuracyDegrees()
        {
            if (!latAccuracyAvailable)
            { 
                throw new InvalidOperationException("Latitude Accuracy not available");
            }
            return latAccuracy / 3600.0;
        }

        public double GetLatAccuracyMetres()
        {
            if (!latAccuracyAvailable)
            {
                throw new InvalidOperationException("Latitude Accuracy not available");
            }
            // This uses one fixed factor per arcsecond and has no latitude term, unlike the
            // longitude version below.
            return latAccuracy * METRE_PER_SECOND;
        }

        public double LonPositiveWestSeconds
        {
            get
            {
                return this.lon;
            }
            set
            {
                this.lon = value;
            }
        }

        /// <summary>
        /// Example: setting -75 degrees east stores 270000 seconds west, and reading it back gives
        /// -75 again.
        /// </summary>
        public double LonPositiveEastDegrees
        {
            get
            {

                return lon / -3600.0;
            }
            set
            {

                this.lon = value * -3600.0;
            }
        }

        public double GetLonShiftPositiveWestSeconds
        {
            get
            {
                return lonShift;
            }
        }

        public double GetLonShiftPositiveEastDegrees
        {
            get
            {
                return lonShift / -3600.0;
            }
        }

        public double GetShiftedLonPositiveWestSeconds
        {
            get
            {
                return lon + lonShift;
            }
        }

        public double GetShiftedLonPositiveEastDegrees
        {
            get
            {
                return (lon + lonShift) / -3600.0;
            }
        }

        public bool IsLonAccuracyAvailable
        {
            get
            {
                return lonAccuracyAvailable;
            }
        }

        public double GetLonAccuracySeconds()
        {
            if (!lonAccuracyAvailable)
            {
                throw new InvalidOperationException("Longitude Accuracy not available");
            }
            return lonAccuracy;
        }

        public double GetLonAccuracyDegrees()
        {
            if (!lonAccuracyAvailable)
            {
                throw new InvalidOperationException("Longitude Accuracy not available");
            }
            return lonAccuracy / 3600.0;
        }

        public double GetLonAccuracyMetres()
        {
            if (!lonAccuracyAvailable)
            {
                throw new InvalidOperationException("Longitude Accuracy not available");
            }
            // An arcsecond of longitude covers less ground away from the equator, so the metre
            // value is scaled by the cosine of lat in radians; at lat 216000 seconds (60 degrees)
            // the factor is 0.5.
            return lonAccuracy * METRE_PER_SECOND * System.Math.Cos(RADIANS_PER_SECOND * lat);
        }

        public void SetLatAccuracyAvailable(bool b)
        {
            latAccuracyAvailable = b;
        }

        /// <summary>
        /// This uses the same sign flip and scaling as the LonPositiveEastDegrees setter.
        /// </summary>
        public void SetLonPositiveEastDegrees(double d)
        {
            lon = d * -3600;
        }

        public void SetLonAccuracyAvailable(bool b)
        {
            lonAccuracyAvailable = b;
        }

        public void SetLonAccuracySeconds(double d)
        {
            lonAccuracy = d;
        }

        public void SetLonShiftPositiveWestSeconds(double d)
        {
            lonShift = d;
        }

        public string GetSubGridName
        {
            get
            {
                return subGridName;
            }
        }

        public void SetSubGridName(string str)
        {
            subGridName = str;
        }


        /// <summary>
        /// Copies every field, including both availability flags and the sub-grid name, so
        /// afterwards this object holds the same state as gs.
        /// </summary>
        public void Copy(GridShift gs)
        {
            lon = gs.lon;
            lat = gs.lat;
            lonShift = gs.lonShift;
            latShift = gs.latShift;

            lonAccuracy = gs.lonAccuracy;
            latAccuracy = gs.latAccuracy;
            latAccuracyAvailable = gs.latAccuracyAvailable;
            lonAccuracyAvailable = gs.lonAccuracyAvailable;

            subGridName = gs.subGridName;
        }
    }
}
