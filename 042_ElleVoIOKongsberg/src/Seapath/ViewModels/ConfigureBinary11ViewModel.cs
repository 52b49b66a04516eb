/*
 * Backs the Binary 11 settings dialog by editing a copy of the strategy's config next to the list
 * of available geographic CRSs. The copy is pushed to the strategy only on Ok; Cancel closes the
 * dialog and leaves the live config unchanged.
 */
using System.Linq;
using Caliburn.Micro;
using ElleVo.Geodetics;
using ElleVo.IO.Kongsberg.Seapath.Models;

namespace ElleVo.IO.Kongsberg.Seapath.ViewModels
{
    class ConfigureBinary11ViewModel : Screen
    {
        private IGeographic2DCrs geographicCRS;

        public ConfigureBinary11ViewModel(Binary11Strategy binary11Strategy)
        {
            Binary11Strategy = binary11Strategy;
            Config = new Binary11Config(Binary11Strategy.Config);
            AvailableGeographicCRSs = new BindableCollection<IGeographic2DCrs>(Geodesy.Instance.Geographic2DSystems);
            // When no available CRS has the stored code, the null result equals the initial field
            // and the setter returns early. Config then keeps the unmatched code until the user
            // picks a CRS.
            GeographicCRS = AvailableGeographicCRSs.FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode);
        }

        public Binary11Config Config { get; }

        public Binary11Strategy Binary11Strategy { get; }

        public BindableCollection<IGeographic2DCrs> AvailableGeographicCRSs { get; }

        public IGeographic2DCrs GeographicCRS
        {
            get => geographicCRS;
            set
            {
                if (geographicCRS == value)
                {
                    return;
                }

                geographicCRS = value;
                // Clearing the selection to null writes the WGS84 code into the config copy.
                Config.GeographicCrsCode = geographicCRS?.CrsCode ?? GeodeticConstants.WGS84Geo2DCrsCode;
                NotifyOfPropertyChange();
            }
        }

        public void Ok()
        {
            // UpdateConfig copies this instance, so further edits here would not affect decoding.
            Binary11Strategy.UpdateConfig(Config);

            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
