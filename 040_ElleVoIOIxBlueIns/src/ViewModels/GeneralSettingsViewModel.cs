/*
 * Lets the user edit the INS general settings (horizontal CRS, firmware version, debug mode) in an
 * OK/Cancel dialog. Edits go to a separate IxBlueInsConfig built from the device configuration,
 * not to device.Config directly. HasChanges compares that working config with device.Config,
 * SaveChanges hands it to the device through UpdateConfig, and RevertChanges reloads it from
 * device.Config and refreshes every binding.
 */
using ElleVo.Framework;
using ElleVo.Geodetics;
using System.Linq;
using System.Runtime.CompilerServices;
using Caliburn.Micro;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// Device configuration view model for an ixBlue Ins
    /// </summary>
    internal class GeneralSettingsViewModel : SaveableScreen
    {
        private readonly IxBlueIns device;

        private IxBlueInsConfig local;

        public GeneralSettingsViewModel(IxBlueIns device)
            : base(DialogButtons.OkCancel)
        {
            DisplayName = "General Settings";

            // Only CRSs with IsGeographic2D are listed for selection.
            AvailableHorizontalCrs = new BindableCollection<IHorizontalCrs>(
                Geodesy
                    .Instance
                    .AllAvailableHorizontalCrs
                    .Where(s => s.IsGeographic2D));

            // Fixed list of the two firmware choices with their display names.
            AvailableFirmwareVersion = new BindableCollection<FirmwareVersionRefViewModel>
            {
                new FirmwareVersionRefViewModel(FirmwareVersion.Pack10AndOlder, "Firmware Pack 10 or older"),
                new FirmwareVersionRefViewModel(FirmwareVersion.Pack11AndNewer, "Firmware Pack 11 or newer")
            };

            this.device = device;
            local = new IxBlueInsConfig(device.Config);
        }

        public BindableCollection<FirmwareVersionRefViewModel> AvailableFirmwareVersion { get; }

        #region IView elements

        public BindableCollection<IHorizontalCrs> AvailableHorizontalCrs { get; }

        public IHorizontalCrs SelectedHorziontalCrs
        {
            get
            {
                // The selection is stored as a CRS code; if the stored code matches no listed CRS,
                // this returns null.
                return AvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == local.Geodetic2dCRS);
            }
            set
            {
                // A null selection leaves the stored code unchanged, yet the notification still
                // fires so the view re-reads the current selection.
                if (value != null)
                {
                    local.Geodetic2dCRS = value.CrsCode;
                }
                NotifyOfPropertyChange();
            }
        }

        public ElleVo.IO.IxBlueIns.FirmwareVersion FirmwareVersion
        {
            get
            {
                return local.FirmwareVersion;
            }
            set
            {
                local.FirmwareVersion = value;
                NotifyOfPropertyChange();
            }
        }

        public bool DebugMode
        {
            get
            {
                return local.DebugMode;
            }
            set
            {
                local.DebugMode = value;
                NotifyOfPropertyChange();
            }
        }

        #endregion IView elements

        public override bool HasChanges()
        {
            return !local.Equals(device.Config);
        }

        public override void SaveChanges()
        {
            device.UpdateConfig(local, true);
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(device.Config);
            // Refresh raises change notifications for all properties, since the values behind them
            // were replaced in one step.
            Refresh();
        }
    }
}
