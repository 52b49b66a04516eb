/*
 * Shows a Geographic2DObservation as text rows: CRS code, latitude, longitude, easting and
 * northing, and sigmas for latitude and longitude. Every getter reads through the typed accessor
 * over the base class field, so the rows reflect whichever observation Update last stored. Easting
 * and northing are the only rows wrapped against exceptions. The other rows let a failure
 * propagate to whoever reads the property.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// ViewModel for the Geographic 2D Observation
    /// </summary>
    [DisplayName("Geographic 2D")]
    public class Geographic2DObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Geographic2DObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public Geographic2DObservationViewModel(Geographic2DObservation observation)
            : base(observation)
        {
        }

        private Geographic2DObservation Geographic2DObservation
        {
            get { return this.observation as Geographic2DObservation; }
        }

        [Category("Properties")]
        [DisplayName("CRS")]
        public string CRS
        {
            get { return this.Geographic2DObservation.Geographic2D.CrsCode.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Latitude")]
        public string Latitude
        {
            get { return this.Geographic2DObservation.Geographic2D.Lat.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Easting")]
        public string Easting
        {
            get 
            {
                // Any exception while reading Easting or formatting it with
                // ToProjected2DValueString is swallowed. The getter then falls through and returns
                // an empty string, so the row shows blank rather than failing.
                try
                {
                    var easting = this.Geographic2DObservation.Easting;
                    return easting.ToProjected2DValueString();
                }
                catch
                {
                }
                return string.Empty;
            }
        }

        [Category("Properties")]
        [DisplayName("Northing")]
        public string Northing
        {
            get 
            {
                // Same handling as Easting: on any exception the row is empty.
                try
                {
                    var northing = this.Geographic2DObservation.Northing;
                    return northing.ToProjected2DValueString();
                }
                catch
                {
                }
                return string.Empty;
            }
        }

        [Category("Properties")]
        [DisplayName("Longitude")]
        public string Longitude
        {
            get { return this.Geographic2DObservation.Geographic2D.Lon.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("σ Latitude")]
        public string SigmaLatitude
        {
            // The sigmas are formatted as distances with ToDistanceString, while latitude and
            // longitude use their plain ToString.
            get { return this.Geographic2DObservation.SigmaLatitude.ToDistanceString();  }
        }

        [Category("Properties")]
        [DisplayName("σ Longitude")]
        public string SigmaLongitude
        {
            get { return this.Geographic2DObservation.SigmaLongitude.ToDistanceString(); }
        }


        /// <summary>
        /// Only a Geographic2DObservation replaces the stored one. Other types and null leave every
        /// row as it was.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as Geographic2DObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
