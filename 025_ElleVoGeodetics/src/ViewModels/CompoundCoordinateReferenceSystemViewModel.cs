/*
 * Displays a compound coordinate reference system through separate view models for its horizontal
 * and vertical parts. The base constructor runs the base Revert for the common details. The local
 * Revert then sets the code and name again and builds both part view models.
 */
namespace ElleVo.Geodetics.ViewModels
{
    public class CompoundCoordinateReferenceSystemViewModel : CoordinateReferenceSystemViewModel
    {
        public CompoundCoordinateReferenceSystemViewModel(CoordinateReferenceSystem coordRefSystem) : base(coordRefSystem)
        {
            Revert();
        }

        #region Public Properties
        public CoordinateReferenceSystemViewModel HorizontalCoordRefSystemVM { get; set; }

        public CoordinateReferenceSystemViewModel VerticalCoordRefSystemVM { get; set; }
        #endregion

        #region Functions
        private void Revert()
        {
            Id = CoordRefSystem.coord_ref_sys_code;
            CrsName = CoordRefSystem.coord_ref_sys_name;

            HorizontalCoordRefSystemVM = new CoordinateReferenceSystemViewModel(CoordRefSystem.HorizontalCoordRefSystem);
            VerticalCoordRefSystemVM = new CoordinateReferenceSystemViewModel(CoordRefSystem.VerticalCoordRefSystem);
        }
        #endregion
    }
}
