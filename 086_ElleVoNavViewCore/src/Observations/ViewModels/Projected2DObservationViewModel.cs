/*
 * Shows a Projected2DObservation as text rows: CRS code, easting and northing, and their sigmas.
 * Coordinates go through ToProjected2DString and sigmas through ToDistanceString, so changing
 * their display means changing those extensions. Update replaces the stored observation only with
 * another Projected2DObservation, and the typed accessor casts the base field back on every read.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// ViewModel for the Projected 2D Observation
    /// </summary>
    [DisplayName("Projected 2D")]
    public class Projected2DObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Projected2DObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public Projected2DObservationViewModel(Projected2DObservation observation)
            : base(observation)
        {
        }

        private Projected2DObservation Projected2DObservation
        {
            get { return this.observation as Projected2DObservation; }
        }

        [Category("Properties")]
        [DisplayName("CRS")]
        public string CRS
        {
            // The CRS row is the CrsCode of the coordinate, converted with ToString.
            get { return this.Projected2DObservation.Projected2D.CrsCode.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Easting")]
        public string Easting
        {
            get 
            {
                // Unlike the Geographic 2D easting, there is no exception handling here: a failure
                // while formatting reaches whoever reads the property.
                return this.Projected2DObservation.Projected2D.Easting.ToProjected2DString();
            }
        }

        [Category("Properties")]
        [DisplayName("Northing")]
        public string Northing
        {
            get
            {
                return this.Projected2DObservation.Projected2D.Northing.ToProjected2DString();
            }
        }

        [Category("Properties")]
        [DisplayName("σ Easting")]
        public string SigmaEasting
        {
            get { return this.Projected2DObservation.SigmaEasting.ToDistanceString(); }
        }

        [Category("Properties")]
        [DisplayName("σ Northing")]
        public string SigmaNorthing
        {
            get { return this.Projected2DObservation.SigmaNorthing.ToDistanceString(); }
        }


        /// <summary>
        /// Null or other observation types leave the displayed coordinates unchanged.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as Projected2DObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
