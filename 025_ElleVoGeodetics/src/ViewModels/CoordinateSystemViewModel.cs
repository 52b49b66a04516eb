/*
 * Wraps a coordinate system together with a bindable list of EPSG coordinate reference system
 * records. Of the three constructors, only the one taking a numeric code builds the coordinate
 * system itself, fills the list from the EPSG context and sets the display flag. The other two
 * leave the list empty and the flag false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;
using ElleVo.Geodetics;

namespace ElleVo.Geodetics.ViewModels
{
    public class CoordinateSystemViewModel : ViewModelBase
    {
        public CoordinateSystemViewModel()
        {
            // The list is created even here, so bindings and callers see an empty collection
            // rather than null.
            CoordRefSystemList = new ObservableCollection<ElleVo.EPSGModel.epsg_coordinatereferencesystem> ();

        }

        public CoordinateSystemViewModel(CoordinateSystem coordinateSystem)
        {
            this.CoordinateSystem = coordinateSystem;
            CoordRefSystemList = new ObservableCollection<ElleVo.EPSGModel.epsg_coordinatereferencesystem>();
        }

        public CoordinateSystemViewModel(int code)
        {
            this.CoordinateSystem = CoordinateSystem.Create(code);
            CoordRefSystemList = new ObservableCollection<ElleVo.EPSGModel.epsg_coordinatereferencesystem>();

           // The context is disposed when the block ends, so the query must be fully enumerated
           // inside it, as the foreach does.
           using (var epsg = EPSGContextFactory.EpsgContext())
            {
                foreach(var crs in epsg.epsg_coordinatereferencesystems.Where(i => i.coord_sys_code == code))
                {
                    // Each record whose coord_sys_code equals the code is added in query order; no
                    // match leaves the list empty.
                    CoordRefSystemList.Add(crs); 
                }
            }

            DisplayCoordRefSystemList = true;
        }

        public CoordinateSystem CoordinateSystem { get; set; }

        public bool DisplayCoordRefSystemList { get; set; }

        public ObservableCollection<epsg_coordinatereferencesystem> CoordRefSystemList { get; set; } 

    }
}
