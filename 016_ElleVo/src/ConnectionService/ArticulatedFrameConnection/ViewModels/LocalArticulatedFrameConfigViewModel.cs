/*
 * Extends the articulated-frame configuration screen for a local frame with a real-time settings
 * child view model, built from the model's real-time configuration and appended to Items.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.ConnectionService.Models;
using ElleVo.ResourceLibrary;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
    class LocalArticulatedFrameConfigViewModel : ArticulatedFrameConfigViewModel
    {
        RealTimeConfigViewModel realTimeConfig;

        public LocalArticulatedFrameConfigViewModel(LocalArticulatedFrame articulatedFrame, DialogButtons dialogButtons) : base(articulatedFrame, dialogButtons)
        {
        }

        protected override void OnInitialize()
        {
            // Runs before base initialization, so the real-time child is already in Items then.
            UpdateFromModel();
            base.OnInitialize();
        }

        public RealTimeConfigViewModel RealTimeConfig
        {
            get
            {
                return realTimeConfig;
            }
            set
            {
                // Reassigning the same instance raises no change notification.
                if (realTimeConfig == value)
                {
                    return;
                }
                realTimeConfig = value;
                NotifyOfPropertyChange("RealTimeConfig");
            }
        }

        public override void UpdateFromModel()
        {
            base.UpdateFromModel();
            // A fresh wrapper is always a new reference, so each refresh notifies bound views.
            RealTimeConfig = new RealTimeConfigViewModel(Config.RealTimeConfig);
            Items.Add(RealTimeConfig);
        }
    }
}
