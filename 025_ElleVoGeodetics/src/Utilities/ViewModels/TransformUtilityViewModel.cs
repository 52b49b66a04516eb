using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Utilities.Views;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    /// <summary>
    /// View model for converting between working grid and geographic coordinates, and transforming
    /// working geographic coordinates to and from WGS84.
    /// </summary>
    public class TransformUtilityViewModel : WindowBase
    {
        #region Constructor

        public TransformUtilityViewModel()
        {
            DisplayName = "Conversions & Transforms";
            // Only the geographic point is remembered; the grid and WGS84 values are always
            // rebuilt from it.
            LoadSettings();
        
            projected2D = new Projected2D();
            transformedGeographic2D = new Geographic2D();

            // Order matters: grid and WGS84 values are both derived from the loaded geographic
            // point, so it must be set first.
            ReverseConversion();
            ForwardTransformation();
        }

        private void LoadSettings()
        {
            try
            {
                geographic2D = new Geographic2D(Properties.Settings.Default.TransformConversionLat, Properties.Settings.Default.TransformConversionLong);
            }
            catch
            {
                geographic2D = new Geographic2D();
            }
        }

        #endregion //Constructor

        #region Properties

        private Projected2D projected2D;

        public Projected2D Projected2D
        {
            get { return projected2D; }
            set
            {
                projected2D = value;
                NotifyOfPropertyChange(() => Projected2D);
            }
        }

        private Geographic2D geographic2D;

        public Geographic2D Geographic2D
        {
            get { return geographic2D; }
            set
            {
                geographic2D = value;
                NotifyOfPropertyChange(() => Geographic2D);

                // A null result from a conversion is shown but not written to settings.
                if (geographic2D != null)
                {
                    Properties.Settings.Default.TransformConversionLat = geographic2D.Lat.DecimalDegrees;
                    Properties.Settings.Default.TransformConversionLong = geographic2D.Lon.DecimalDegrees;
                    Properties.Settings.Default.Save();
                }
            }
        }

        private Geographic2D transformedGeographic2D;

        public Geographic2D TransformedGeographic2D
        {
            get { return transformedGeographic2D; }
            set
            {
                transformedGeographic2D = value;
                NotifyOfPropertyChange(() => TransformedGeographic2D);
            }
        }

        public string ProjectedCrsName
        {
            get { return Geodesy.Instance.Working.CrsName; }
        }

        public string WorkingGeoCrs
        {
            get { return Geodesy.Instance.Working.Geog2DCrsName; }
        }

        public string DefaultGeoCrs
        {
            get { return Geodesy.Instance.WGS84.CrsName; }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string DefaultTransformPathName
        {
            get 
            {
                return string.Empty; 
            }
        }

        #endregion //Properties

        #region Methods

        private RelayCommand forwardConversionCommand;

        /// <summary>
        /// Gets the ForwardConversionCommand which converts the projected coordinate to latitude/longitude in the working CRS.
        /// </summary>
        public ICommand ForwardConversionCommand
        {
            get
            {
                if (forwardConversionCommand == null)
                {
                    forwardConversionCommand = new RelayCommand(
                        param => ForwardConversion(), param => true);
                }
                return forwardConversionCommand;
            }
        }

        /// <summary>
        /// Converts the projected easting and northing of the working CRS into geographic latitude and longitude.
        /// </summary>
        public void ForwardConversion()
        {
            // Goes through the Geographic2D setter so the converted point is also saved to
            // settings.
            Geographic2D = Geodesy.Instance.Working.GridToGeo(Projected2D);
        }

        private RelayCommand reverseConversionCommand;

        /// <summary>
        /// Gets the ReverseConversionCommand which converts the geographic latitude and longitude to grid eastings and northings in the working projection.
        /// </summary>
        public ICommand ReverseConversionCommand
        {
            get
            {
                if (reverseConversionCommand == null)
                {
                    reverseConversionCommand = new RelayCommand(
                        param => ReverseConversion(), param => true);
                }
                return reverseConversionCommand;
            }
        }

        /// <summary>
        /// Converts the geographic latitude and longitude of the working CRS into projected easting and northing values.
        /// </summary>
        public void ReverseConversion()
        {
            Projected2D = Geodesy.Instance.Working.GeoToGrid(geographic2D);
        }
        private RelayCommand forwardTransformationCommand;

        /// <summary>
        /// Gets the ForwardTransformationCommand which transforms the latitude and longitude from the working CRS to WGS84.
        /// </summary>
        public ICommand ForwardTransformationCommand
        {
            get
            {
                if (forwardTransformationCommand == null)
                {
                    forwardTransformationCommand = new RelayCommand(
                        param => ForwardTransformation(), param => true);
                }
                return forwardTransformationCommand;
            }
        }

        /// <summary>
        /// Transforms the latitude and longitude in the working CRS into WGS84 latitude and longitude.
        /// </summary>
        public void ForwardTransformation()
        {
            // Uses the public property, so the value just produced by a forward conversion is the
            // one transformed.
            TransformedGeographic2D = Geodesy.Instance.WGS84.FromWorking(Geographic2D);
        }

        private RelayCommand reverseTransformationCommand;

        /// <summary>
        /// Gets the ReverseTransformationCommand which transforms the WGS84 latitude and longitude to the working CRS.
        /// </summary>
        public ICommand ReverseTransformationCommand
        {
            get
            {
                if (reverseTransformationCommand == null)
                {
                    reverseTransformationCommand = new RelayCommand(
                        param => ReverseTransformation(), param => true);
                }
                return reverseTransformationCommand;
            }
        }

        /// <summary>
        /// Transforms the WGS84 latitude and longitude into latitude and longitude in the working CRS.
        /// </summary>
        public void ReverseTransformation()
        {
            // Writes through the setter, so a reverse transform also updates the saved geographic
            // point; the grid value is not refreshed.
            Geographic2D = Geodesy.Instance.WGS84.ToWorking(TransformedGeographic2D);
        }

        #endregion //Methods
    }
}
