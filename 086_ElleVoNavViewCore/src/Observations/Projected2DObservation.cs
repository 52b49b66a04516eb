/*
 * Holds a timestamped 2D projected position (easting, northing and a CRS code) together with
 * easting and northing sigmas and a covariance value. It needs no conversion, so Easting, Northing
 * and CrsCode read straight from the stored Projected2D. When a constructor is not given them, the
 * sigmas default to Length.Invalid and the covariance to Area.Zero. Lerp interpolates linearly
 * between this observation and a later one and returns a new observation.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Common.Coordinates;
    using Common.Units;
    using ViewModels;

    [DataContract]
    [DisplayName("Projected 2D")]
    public class Projected2DObservation : Observation, ILerp<Projected2DObservation>
    {
        public Projected2DObservation(TimeSpan systemTime, Projected2D projected2D)
            : base(systemTime)
        {
            Projected2D = new Projected2D(projected2D);
            SigmaEasting = SigmaDefault;
            SigmaNorthing = SigmaDefault;
            CovarianceLatLon = CovarDefault;
        }

        public Projected2DObservation(TimeSpan systemTime, Projected2D projected2D, Length sigmaEasting, Length sigmaNorthing)
            : base(systemTime)
        {
            Projected2D = new Projected2D(projected2D);
            SigmaEasting = new Length(sigmaEasting);
            SigmaNorthing = new Length(sigmaNorthing);
            CovarianceLatLon = CovarDefault;
        }

        public Projected2DObservation(TimeSpan systemTime, Projected2D projected2D, Length sigmaEasting,
                                      Length sigmaNorthing, Area covariance)
            : base(systemTime)
        {
            Projected2D = new Projected2D(projected2D);
            SigmaEasting = new Length(sigmaEasting);
            SigmaNorthing = new Length(sigmaNorthing);
            CovarianceLatLon = new Area(covariance);
        }

        /// <summary>
        /// The only constructor that takes a CRS code. It sets the code on the new Projected2D
        /// through an initializer and assigns both sigmas as given.
        /// </summary>
        public Projected2DObservation(TimeSpan systemTime, Length easting, Length northing, Length sigmaEasting,
                                      Length sigmNorthing, int crsCode)
            : base(systemTime)
        {
            Projected2D = new Projected2D(easting, northing) {CrsCode = crsCode};
            SigmaEasting = sigmaEasting;
            SigmaNorthing = sigmNorthing;
            CovarianceLatLon = CovarDefault;
        }

        public static readonly Length SigmaDefault = Length.Invalid;

        public static readonly Area CovarDefault = Area.Zero;

        #region Observation Inherited

        public override string DisplayName => LocalizedResources.Strings.Projected2D;

        #endregion

        #region Observation Properties

        public Projected2D Projected2D { get; private set; }

        public Length Easting => Projected2D.Easting;

        public Length Northing => Projected2D.Northing;

        [DerivedProperty]
        public int CrsCode => Projected2D.CrsCode;

        [DisplayName("Sigma Easting")]
        public Length SigmaEasting { get; private set; }

        [DisplayName("Sigma Northing")]
        public Length SigmaNorthing { get; private set; }

        [DisplayName("Covariance Lat/Lon")]
        [DerivedProperty]
        public Area CovarianceLatLon { get; private set; }

        #endregion

        #region Observation Inherited

        public override ObservationViewModel GetViewModel()
        {
            return new Projected2DObservationViewModel(this);
        }

        #endregion

        #region ILerp Implementation

        public Projected2DObservation Lerp(Projected2DObservation nextObs, TimeSpan time)
        {
            // Time fraction between the two observations. For example, this at 0 s, nextObs at 4 s
            // and time 1 s give t = 0.25.
            double t = (double) (time.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            Length diffEast = nextObs.Easting - Easting;
            // For example, easting 1000 m to 1040 m at t = 0.25 gives 1010 m; northing follows the
            // same rule.
            Length east = Easting.Add(diffEast * t);

            Length diffNorth = nextObs.Northing - Northing;
            Length north = Northing.Add(diffNorth * t);

            // Keeps this observation's CRS code; nextObs's CRS code is not read.
            var proj = new Projected2D(east, north) { CrsCode = CrsCode};

            // Sigmas are carried from this observation, and the covariance resets to CovarDefault.
            return new Projected2DObservation(time, proj, SigmaEasting, SigmaNorthing);
        }

        #endregion
    }
}
