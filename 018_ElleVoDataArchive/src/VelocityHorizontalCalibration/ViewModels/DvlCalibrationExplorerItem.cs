/*
 * Supplies the explorer entry for DVL calibration data: the constructor hands its base a title and
 * a lambda that captures the service, connection provider and feature set and builds a fresh query
 * view model each time it is invoked.
 */
using ElleVo.DataArchive.Interfaces;
using ElleVo.Modules.Explorer.Models;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Configuration.License;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.ViewModels
{
    public class DvlCalibrationExplorerItem : ExplorerItem
    {
        private VelocityHorizontalCalibrationDataQueryViewModel vm;

        public DvlCalibrationExplorerItem(IArchiveDatabaseService databaseService, IConnectionProvider databaseConnection, IAppFeatures appFeatures)
            : base(
            "DVL Calibration",
            () => new VelocityHorizontalCalibrationDataQueryViewModel(databaseService, databaseConnection, appFeatures),
            null)
        {
        }

        internal VelocityHorizontalCalibrationDataQueryViewModel Vm
        {
            get => vm;
            set
            {
                // Assigns only when the instance differs, and raises no change notification either
                // way.
                if (vm != value)
                {
                    vm = value;
                }
            }
        }

    }
}
