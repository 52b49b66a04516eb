/*
 * Exposes the ThrottleFps, Downscale and MaxFps settings of one VideoViewModel for a dialog. Each
 * setter writes to that view model and raises a property change, so the bound view always reflects
 * the stored value.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;

namespace ElleVo.Video.ViewModels
{
    /// <summary>
    /// ViewModel for configuring video view settings (downscale, FPS throttle).
    /// </summary>
    class ConfigureVideoViewModel : Screen
    {
        private VideoViewModel vm;

        public ConfigureVideoViewModel(VideoViewModel vm)
        {
            DisplayName = "Configure View";
            this.vm = vm;
        }

        public bool ThrottleFps
        {
            get { return vm.ThrottleFps; }
            set
            {
                vm.ThrottleFps = value;
                NotifyOfPropertyChange("ThrottleFps");
            }
        }

        public bool Downscale
        {
            get { return vm.Downscale; }
            set
            {
                vm.Downscale = value;
                NotifyOfPropertyChange("Downscale");
            }
        }

        public double MaxFps
        {
            get { return vm.MaxFps; }
            set
            {
                // The value goes through MathHelpers.Clamp with bounds 2 and 100 before it is
                // stored. Raising the change afterwards makes the view re-read the stored value
                // and not keep what was typed.
                vm.MaxFps = MathHelpers.Clamp(value, 2, 100);
                NotifyOfPropertyChange("MaxFps");
            }
        }
    }
}
