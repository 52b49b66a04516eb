/*
 * Holds a timestamped 2D geographic position with sigmas for latitude and longitude and a lat/lon
 * covariance, and can supply the projected easting and northing on demand. Every constructor sets
 * Geographic2D first and then calls SetupLazyProjected, because that setup reads CrsCode from
 * Geographic2D. A projection is set up only when the CRS code matches the working geographic CRS
 * of Geodesy.Instance. For any other code, Projected2D is null and Easting and Northing report
 * Length.Invalid. Lerp builds the in-between observation through the four-argument constructor, so
 * the projection is set up again for the result.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Common.Coordinates;
    using Common.Units;
    using Geodetics;
    using Geodetics.Extensions;
    using Area = ElleVo.Common.Units.Area;
    using ViewModels;

    [DataContract]
    [DisplayName("Geographic 2D")]
    public class Geographic2DObservation : Observation, ILerp<Geographic2DObservation>
    {
        /// <summary>
        /// Null when the CRS code differs from the working one. Otherwise it defers the
        /// ToProjected2D conversion until Projected2D, Easting or Northing is first read, and
        /// reuses that result afterwards.
        /// </summary>
        private Lazy<Projected2D>? lazyProjected;

        public Geographic2DObservation(TimeSpan systemTime, Geographic2D geographic2D)
            : base(systemTime)
        {
            Geographic2D = new Geographic2D(geographic2D);
            SigmaLatitude = SigmaDefault;
            SigmaLongitude = SigmaDefault;
            CovarianceLatLon = CovarDefault;
            SetupLazyProjected();
        }

        /// <summary>
        /// Builds the position from the decimal degrees of the two Angle values. The CRS code is
        /// whatever the two-argument Geographic2D constructor assigns.
        /// </summary>
        public Geographic2DObservation(TimeSpan systemTime, Angle lat, Angle lon)
            : base(systemTime)
        {
            Geographic2D =
                new Geographic2D(ElleVo.Common.Units.Latitude.FromDegrees(lat.DecimalDegrees),
                                 ElleVo.Common.Units.Longitude.FromDegrees(lon.DecimalDegrees));
            SigmaLatitude = SigmaDefault;
            SigmaLongitude = SigmaDefault;
            CovarianceLatLon = CovarDefault;
            SetupLazyProjected();
        }

        public Geographic2DObservation(TimeSpan systemTime, Geographic2D geographic2D, Length sigmaLatitude,
                                       Length sigmaLongitude)
            : base(systemTime)
        {
            Geographic2D = new Geographic2D(geographic2D);
            SigmaLatitude = new Length(sigmaLatitude);
            SigmaLongitude = new Length(sigmaLongitude);
            CovarianceLatLon = CovarDefault;
            SetupLazyProjected();
        }

        public Geographic2DObservation(TimeSpan systemTime, Geographic2D geographic2D, Length sigmaLatitude,
                                       Length sigmaLongitude, Area covariance)
            : base(systemTime)
        {
            Geographic2D = new Geographic2D(geographic2D);
            SigmaLatitude = new Length(sigmaLatitude);
            SigmaLongitude = new Length(sigmaLongitude);
            CovarianceLatLon = new Area(covariance);
            SetupLazyProjected();
        }

        /// <summary>
        /// This is the only constructor that takes the CRS code from the caller. Its sigma values
        /// are assigned as given rather than passed through new Length.
        /// </summary>
        public Geographic2DObservation(TimeSpan systemTime, ElleVo.Common.Units.Latitude latitude,
                                       Longitude longitude, Length sigmaLatitude, Length sigmLongitude, int crsCode)
            : base(systemTime)
        {
            Geographic2D = new Geographic2D(latitude, longitude, crsCode);
            SigmaLatitude = sigmaLatitude;
            SigmaLongitude = sigmLongitude;
            CovarianceLatLon = CovarDefault;
            SetupLazyProjected();
        }

        /// <summary>
        /// Must run after Geographic2D is assigned, since CrsCode reads it.
        /// </summary>
        private void SetupLazyProjected()
        {
            if (CrsCode == Geodesy.Instance.Working.Geog2DCrsCode)
            {
                lazyProjected = new Lazy<Projected2D>(() => Geographic2D.ToProjected2D());
            }
        }

        /// <summary>
        /// Sigma used when a constructor is given none, so an observation built without sigmas
        /// reports them as Length.Invalid.
        /// </summary>
        public static readonly Length SigmaDefault = Length.Invalid;

        public static readonly Area CovarDefault = Area.Zero;

        #region Observation Inherited

        public override string DisplayName => LocalizedResources.Strings.Geographic2D;

        #endregion

        #region Observation Properties

        public Geographic2D Geographic2D { get; private set; }

        public ElleVo.Common.Units.Latitude Latitude => Geographic2D.Lat;

        public Longitude Longitude => Geographic2D.Lon;

        [DerivedProperty]
        public int CrsCode => Geographic2D.CrsCode;

        [DisplayName("Sigma Latitude")]
        public Length SigmaLatitude { get; private set; }

        [DisplayName("Sigma Longitude")]
        public Length SigmaLongitude { get; private set; }

        [DisplayName("Covariance Lat/Lon")]
        [DerivedProperty]
        public Area CovarianceLatLon { get; private set; }

        #endregion

        #region Derived Properties

        [DerivedProperty]
        public Projected2D? Projected2D => lazyProjected?.Value;

        [DerivedProperty]
        public Length Easting => lazyProjected?.Value?.Easting ?? Length.Invalid;

        [DerivedProperty]
        public Length Northing => lazyProjected?.Value?.Northing ?? Length.Invalid;

        #endregion

        #region Observation Inherited

        public override ObservationViewModel GetViewModel()
        {
            return new Geographic2DObservationViewModel(this);
        }

        #endregion

        #region ILerp Implementation

        public Geographic2DObservation Lerp(Geographic2DObservation nextObs, TimeSpan time)
        {
            // Fraction of the way from this observation's time to nextObs's time. For example,
            // this at 10 s, nextObs at 20 s and time 15 s give t = 0.5. A time outside that span
            // gives t below 0 or above 1 and extrapolates. Equal times on both observations make
            // the divisor zero.
            double t = (double) (time.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            ElleVo.Common.Units.Latitude diffLat = nextObs.Latitude - Latitude;
            // Moves by the fraction t of the difference. For example, latitude 10° to 12° at t =
            // 0.5 gives 11°; longitude follows the same rule.
            ElleVo.Common.Units.Latitude lat = Latitude.Add(diffLat * t);

            ElleVo.Common.Units.Longitude diffLon = nextObs.Longitude - Longitude;
            Longitude lon = Longitude.Add(diffLon * t);

            var geog = new Geographic2D(lat, lon, CrsCode);

            // Sigmas are taken from this earlier observation rather than interpolated. The
            // covariance falls back to CovarDefault because this constructor takes none.
            return new Geographic2DObservation(time, geog, SigmaLatitude, SigmaLongitude);
        }

        #endregion
    }
}
