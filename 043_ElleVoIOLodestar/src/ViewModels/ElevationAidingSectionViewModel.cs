using Caliburn.Micro;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// The settings page of one elevation (pressure depth) aiding method, editing the shared
    /// elevation aiding config.
    /// </summary>
    internal abstract class ElevationAidingSectionViewModel : Screen
    {
        protected ElevationAidingSectionViewModel(ElevationAidingConfig config, LodestarSystem lodestarSystem)
        {
            Config = config;
            LodestarSystem = lodestarSystem;
        }

        public ElevationAidingConfig Config { get; }

        public LodestarSystem LodestarSystem { get; }
    }
}
