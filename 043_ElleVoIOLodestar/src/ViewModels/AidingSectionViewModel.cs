using Caliburn.Micro;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// A page of the aiding settings, editing its part of the shared aiding config in place.
    /// </summary>
    internal abstract class AidingSectionViewModel : Screen
    {
        protected AidingSectionViewModel(LodestarAidingConfig config)
        {
            Config = config;
        }

        public LodestarAidingConfig Config { get; }
    }
}
