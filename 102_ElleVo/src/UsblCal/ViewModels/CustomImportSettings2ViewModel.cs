/*
 * Wizard page for custom import settings. It loads the range flag, the attitude flag and the two
 * lever arms from a CustomSettings object, and it preselects the horizontal CRS whose code matches
 * the working CRS. Save writes all of these back into the same settings object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.UsblCal.Import;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModels;
using ElleVo.Common;

namespace ElleVo.UsblCal.ViewModels
{
    class CustomImportSettings2ViewModel : WizardScreen
    {
        public CustomImportSettings2ViewModel(CustomSettings settings)
        {
            {
                DisplayName = "Custom";
                this.settings = settings;
                var workingCrsProjectedId = Geodesy.Instance.Working.CrsCode;
                // First throws if no available CRS has the working CRS code, so the working CRS
                // must be among AllAvailableHorizontalCrs.
                SelectedHorizontalCrs = AvailableCrs
                    .First(s => s.CrsCode == workingCrsProjectedId);
            }
            UseRange = settings.UseRange;
            ApplyAttitudeDataToUsbl = settings.ApplyAttitudeDataToUsbl;
            // The lever arms are held as new Engineering3D objects built from the settings, and
            // Save writes them back as new objects built from the page's values.
            PositionSourceLeverArm = new Engineering3D(settings.ReferenceOffset);
            UsblLeverArm = new Engineering3D(settings.TransceiverOffset);
        }

        public bool UseRange { get; set; }

        public bool ApplyAttitudeDataToUsbl { get; set; }
        
        public int CrsId { get; set; }

        public Engineering3D PositionSourceLeverArm
        {
            get => positionSourceLeverArm;
            set
            {
                positionSourceLeverArm = value;
                NotifyOfPropertyChange();
            }
        }

        public Engineering3D UsblLeverArm
        {
            get => usblLeverArm;
            set
            {
                usblLeverArm = value;
                NotifyOfPropertyChange();
            }
        }

        public IEnumerable<IHorizontalCrs> AvailableCrs => Geodesy.Instance.AllAvailableHorizontalCrs;

        public IHorizontalCrs SelectedHorizontalCrs { get; set; }


        public override void Save()
        {
            settings.ApplyAttitudeDataToUsbl = ApplyAttitudeDataToUsbl;
            // The CRS is written to settings only here. The constructor never reads settings.Crs,
            // so the page always opens on the working CRS.
            settings.Crs = SelectedHorizontalCrs;
            settings.UseRange = UseRange;
            settings.ReferenceOffset = new Engineering3D(PositionSourceLeverArm);
            settings.TransceiverOffset = new Engineering3D(UsblLeverArm);
        }

        private CustomSettings settings;
        private Engineering3D positionSourceLeverArm;
        private Engineering3D usblLeverArm;
    }
}
