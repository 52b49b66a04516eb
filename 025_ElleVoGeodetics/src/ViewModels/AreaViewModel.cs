/*
 * Wraps a single EPSG area record for binding; the area is fixed once constructed.
 */
using ElleVo.Common.ViewModel;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.ViewModels
{
    public class AreaViewModel : ViewModelBase
    {
        public AreaViewModel(epsg_area area)
        {
            Area = area;
        }

        public epsg_area Area { get; private set; }
    }

}
