/*
 * Presents one coordinate reference system to a Caliburn.Micro view. A constructor either loads
 * the CRS model or takes one it is given. Revert then copies the model's fields into display
 * properties, builds child view models for the coordinate system, area, datum, source geographic
 * CRS and projection, and composes a readable Summary. Commands bound in the view flip the display
 * toggles, and each toggle raises a change notification so its detail panel can show or hide. The
 * Has* properties are derived from whether Revert built the matching child view model.
 */
using System.Text;
using Caliburn.Micro;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.ViewModels
{
    public class CoordinateReferenceSystemViewModel : Screen
    {
        /// <summary>
        /// These are backing fields for the display toggles and for the five commands that are
        /// created on first read and then reused.
        /// </summary>
        private bool isShowingCrs;
        private string crsToFromName;
        private bool isAreaDisplayed;
        private bool isCoordinateSystemDetailDisplayed;
        private bool isGeographicCrsDisplayed;
        private bool isGeographicCoordinateSystemDisplayed;
        private bool isProjectionDisplayed;
        private ConversionViewModel conversionVM;
        private bool isDatumDisplayed;
        private RelayCommand showAreaCommand;
        private RelayCommand showCoordinateSystemCommand;
        private RelayCommand showGeographicCrsCommand;
        private RelayCommand showSourceGeogCoordSystemCommand;
        private RelayCommand showProjectionCommand;

        /// <summary>
        /// Loads the CRS with this code through a short-lived EPSG context. The context is disposed
        /// before Revert runs, so Revert works only from the CoordinateReferenceSystem object
        /// already created.
        /// </summary>
        public CoordinateReferenceSystemViewModel(int code)
        {           
            using (var epsgContext = EPSGContextFactory.EpsgContext())
            {
                CoordRefSystem = CoordinateReferenceSystem.Create(epsgContext, code);
            }

            Revert();
        }

        /// <summary>
        /// Wraps a CRS model the caller already holds, such as a source geographic CRS (see Revert)
        /// or the parts of a compound CRS.
        /// </summary>
        public CoordinateReferenceSystemViewModel(CoordinateReferenceSystem coordRefSystem)
        {
            CoordRefSystem = coordRefSystem;
            Revert();
        }

        #region Public Properties
        public CoordinateReferenceSystem CoordRefSystem { get; private set; }

        public string Summary { get; set; }

        public int Id { get; set; }

        public string CrsName { get; set; }

        public string CrsTypeName { get; set; }

        public bool IsShowingCrs
        {
            get { return isShowingCrs; }
            set
            {
                // This setter notifies only when the value actually changes. The other toggles
                // notify on every assignment.
                if (value != isShowingCrs)
                {
                    isShowingCrs = value;
                    NotifyOfPropertyChange("IsShowingCrs");
                }
            }
        }
        
        public string CrsToFromName
        {
            get { return crsToFromName; }
            set
            {
                crsToFromName = value;
                NotifyOfPropertyChange("CrsToFromName");
            }
        }

        #region Area

        public string CrsAreaName { get; set; }

        public bool IsAreaDisplayed
        {
            get { return isAreaDisplayed; }
            set
            {
                isAreaDisplayed = value;
                NotifyOfPropertyChange("IsAreaDisplayed");
            }
        }

        public AreaViewModel AreaVM { get; set; }
        #endregion

        #region Coordinate System
        public string CoordSystemName { get; set; }

        public bool IsCoordinateSystemDetailDisplayed
        {
            get { return isCoordinateSystemDetailDisplayed; }
            set
            {
                isCoordinateSystemDetailDisplayed = value;
                NotifyOfPropertyChange("IsCoordinateSystemDetailDisplayed");
            }
        }

        public CoordinateSystemViewModel CoordinateSystemVM { get; set; }
        #endregion

        #region Geographic CRS
        public bool IsGeographicCrsDisplayed
        {
            get { return isGeographicCrsDisplayed; }
            set
            {
                isGeographicCrsDisplayed = value;
                NotifyOfPropertyChange("IsGeographicCrsDisplayed");
            }
        }
        #endregion

        #region Source Geographic CRS (of a Projected CRS)

        public bool HasSourceGeogCoordRefSystem => SourceGeographicCrsVM != null;

        public string SourceGeographicCrsName { get; set; }

        /// <summary>
        /// The backing field is isGeographicCoordinateSystemDisplayed, not
        /// isGeographicCrsDisplayed, so this toggle is independent of IsGeographicCrsDisplayed.
        /// </summary>
        public bool IsSourceGeogCoordSystemDisplayed
        {
            get { return isGeographicCoordinateSystemDisplayed; }
            set
            {
                isGeographicCoordinateSystemDisplayed = value;
                NotifyOfPropertyChange("IsSourceGeogCoordSystemDisplayed");
            }
        }
        #endregion

        #region Projection (of a Projected CRS)
        /// <summary>
        /// Revert sets ConversionVM in the same branch as SourceGeographicCrsVM, so right after
        /// Revert, HasProjection and HasSourceGeogCoordRefSystem are either both true or both
        /// false.
        /// </summary>
        public bool HasProjection => ConversionVM != null;

        public string ProjectionCrsName { get; set; }

        public bool IsProjectionDisplayed
        {
            get { return isProjectionDisplayed; }
            set
            {
                isProjectionDisplayed = value;
                NotifyOfPropertyChange("IsProjectionDisplayed");
            }
        }

        public ConversionViewModel ConversionVM
        {
            get => conversionVM;
            set
            {
                conversionVM = value;
                NotifyOfPropertyChange("ConversionVM");
            }
        }
        #endregion

        #region Datum (available for all but compound CRS)

        /// <summary>
        /// Revert sets DatumVM only when the CRS has a datum, so a CRS without one leaves this
        /// false and disables ShowDatumCommand.
        /// </summary>
        public bool HasDatum => DatumVM != null;

        public bool IsDatumDisplayed
        {
            get { return isDatumDisplayed; }
            set
            {
                isDatumDisplayed = value;
                NotifyOfPropertyChange("IsDatumDisplayed");
            }
        }

        public DatumViewModel DatumVM { get; private set; }
        #endregion
        #endregion

        #region Commands

        /// <summary>
        /// A new command is built on every read. It can execute only while HasDatum is true, and it
        /// toggles the datum panel.
        /// </summary>
        public ICommand ShowDatumCommand
        {
            get
            {
                return new RelayCommand(param => IsDatumDisplayed = !IsDatumDisplayed, param => HasDatum);
            }
        }

        /// <summary>
        /// This is another instance of this class for the source geographic CRS. Building it runs
        /// that instance's own Revert, so nesting stops at a CRS with no source geographic CRS.
        /// </summary>
        public CoordinateReferenceSystemViewModel SourceGeographicCrsVM { get; private set; }
        #endregion

        #region Functions
        /// <summary>
        /// Fills every display property and writes Summary as up to four sentence groups: kind,
        /// revision date and area; then the datum, if any; then the source geographic CRS, if any;
        /// then scope and data source. CoordinateSystem and epsg_area are read without checks, so
        /// both must be present.
        /// </summary>
        private void Revert()
        {
            var sb = new StringBuilder();

            CrsName = CoordRefSystem.coord_ref_sys_name;
            Id = CoordRefSystem.coord_ref_sys_code;
            CrsTypeName = CoordRefSystem.coord_ref_sys_kind;
            
            CoordSystemName = CoordRefSystem.CoordinateSystem.CoordSysName;
            CoordinateSystemVM = new CoordinateSystemViewModel(CoordRefSystem.CoordinateSystem);

            CrsAreaName = CoordRefSystem.epsg_area.area_name;
            AreaVM = new AreaViewModel(CoordRefSystem.epsg_area);

            // Long area text is cut so the summary stays short. A 250-character text becomes its
            // first 200 characters plus the pointer to the Area panel, while a 200-character text
            // is used unchanged.
            string areaOfUse = CoordRefSystem.epsg_area.area_of_use.Length > 200
                ? CoordRefSystem.epsg_area.area_of_use.Substring(0, 200) + " (...more, see 'Area' for details)."
                : CoordRefSystem.epsg_area.area_of_use;

            sb.Append(CrsName);
            sb.Append(" is a ");
            sb.Append(CoordRefSystem.coord_ref_sys_kind);
            sb.Append(" CRS last revised on ");
            // Date drops the time part, and ToShortDateString formats the result in the current
            // culture.
            sb.Append(CoordRefSystem.revision_date.Date.ToShortDateString());
            sb.Append(" and is suitable for use in ");
            sb.Append(areaOfUse);
            sb.Append(" ");

            if (CoordRefSystem.Datum != null)
            {
                DatumVM = new DatumViewModel(CoordRefSystem.Datum);

                sb.Append(CrsName);
                sb.Append(" uses the ");
                sb.Append(CoordRefSystem.Datum.datum_name);
                sb.Append(" as its datum. ");
            }

            // ProjectionCoordOp is read in this same branch, so it must be present whenever a
            // source geographic CRS is.
            if (CoordRefSystem.SourceGeogCoordRefSystem != null)
            {
                SourceGeographicCrsVM = new CoordinateReferenceSystemViewModel(CoordRefSystem.SourceGeogCoordRefSystem);
                SourceGeographicCrsName = CoordRefSystem.SourceGeogCoordRefSystem.coord_ref_sys_name;

                ConversionVM = new ConversionViewModel(CoordRefSystem.ProjectionCoordOp);
                ProjectionCrsName = CoordRefSystem.ProjectionCoordOp.coord_op_name;

                sb.Append(CrsName);
                sb.Append(" is based on ");
                sb.Append(CoordRefSystem.SourceGeogCoordRefSystem.coord_ref_sys_kind);
                sb.Append(" ");
                sb.Append(CoordRefSystem.SourceGeogCoordRefSystem.coord_ref_sys_name);
                sb.Append(". ");
            }

            // The scope text is followed directly by " It was defined", so the scope's own closing
            // punctuation ends that sentence.
            sb.Append(CrsName);
            sb.Append(" is a CRS for ");
            sb.Append(CoordRefSystem.crs_scope);
            sb.Append(" It was defined by information from ");
            sb.Append(CoordRefSystem.data_source);
            sb.Append(".");

            Summary = sb.ToString();
        }

        /// <summary>
        /// The command is created on first read and reused. It can always execute and flips
        /// IsAreaDisplayed.
        /// </summary>
        public ICommand ShowAreaCommand
        {
            get
            {
                if (showAreaCommand == null)
                {
                    showAreaCommand = new RelayCommand(param => ShowArea(), param => true);
                }

                return showAreaCommand;
            }
        }
        private void ShowArea()
        {
            IsAreaDisplayed = !IsAreaDisplayed;
        }

        /// <summary>
        /// The command is cached like ShowAreaCommand and toggles the coordinate system detail
        /// panel.
        /// </summary>
        public ICommand ShowCoordinateSystemCommand
        {
            get
            {
                if (showCoordinateSystemCommand == null)
                {
                    showCoordinateSystemCommand = new RelayCommand(param => ShowCoordinateSystem(), param => true);
                }

                return showCoordinateSystemCommand;
            }
        }
        private void ShowCoordinateSystem()
        {
            IsCoordinateSystemDetailDisplayed = !IsCoordinateSystemDetailDisplayed;
        }

        /// <summary>
        /// The command is cached and always executable. It flips IsGeographicCrsDisplayed.
        /// </summary>
        public ICommand ShowGeographicCrsCommand
        {
            get
            {
                if (showGeographicCrsCommand == null)
                {
                    showGeographicCrsCommand = new RelayCommand(param => ShowGeographicCrs(), param => true);
                }

                return showGeographicCrsCommand;
            }
        }
        private void ShowGeographicCrs()
        {
            IsGeographicCrsDisplayed = !IsGeographicCrsDisplayed;
        }

        /// <summary>
        /// The command is cached and always executable. It toggles the source geographic CRS panel
        /// even when HasSourceGeogCoordRefSystem is false.
        /// </summary>
        public ICommand ShowSourceGeogCoordSystemCommand
        {
            get
            {
                if (showSourceGeogCoordSystemCommand == null)
                {
                    showSourceGeogCoordSystemCommand = new RelayCommand(param => ShowSourceGeogCoordSystem(), param => true);
                }

                return showSourceGeogCoordSystemCommand;
            }
        }
        private void ShowSourceGeogCoordSystem()
        {
            IsSourceGeogCoordSystemDisplayed = !IsSourceGeogCoordSystemDisplayed;
        }

        /// <summary>
        /// The command is cached and always executable. It toggles the projection panel whether or
        /// not HasProjection is true.
        /// </summary>
        public ICommand ShowProjectionCommand
        {
            get
            {
                if (showProjectionCommand == null)
                {
                    showProjectionCommand = new RelayCommand(param => ShowProjection(), param => true);
                }

                return showProjectionCommand;
            }
        }
        private void ShowProjection()
        {
            IsProjectionDisplayed = !IsProjectionDisplayed;
        }

        #endregion
    }
}
