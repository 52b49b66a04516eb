/*
 * Screens for one position aiding configuration, picked by its aiding method type. The base class
 * builds a device editor for the configured aiding section through PositionViewModelFactory. It
 * routes change checks and saving to that editor and shows any save error in a message box. The
 * navigation-system variant adds a view model for the configuration's geographic 2D provider
 * settings.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    abstract class PositionAidingSectionViewModel : Screen
    {
        private SaveableScreenAsync positionDeviceDeviceViewModel;

        public static PositionAidingSectionViewModel CreateViewModel(PositionAidingConfig config, LodestarSystem lodestarSystem)
        {
            // Only the NavSystem method type has a screen; any other value throws
            // ArgumentOutOfRangeException.
            switch (config.AidingMethodType)
            {
                case PositionAidingMethodType.NavSystem:
                    return new NavSystemPositionAidingViewModel(config, lodestarSystem);
            }
            throw new ArgumentOutOfRangeException();
        }

        protected PositionAidingSectionViewModel(PositionAidingConfig config, LodestarSystem lodestarSystem)
        {
            Config = config;
            LodestarSystem = lodestarSystem;
            // The editor type follows config.PositionAidingSection (GPS, SUSBL or XPOS), and the
            // factory throws for any other section.
            PositionDeviceViewModel = PositionViewModelFactory.Create(lodestarSystem, config.PositionAidingSection);
        }

        public PositionAidingConfig Config { get; }

        public LodestarSystem LodestarSystem { get; }
        
        public SaveableScreenAsync PositionDeviceViewModel
        {
            get => positionDeviceDeviceViewModel;
            private set
            {
                if (positionDeviceDeviceViewModel == value)
                {
                    return;
                }

                positionDeviceDeviceViewModel.TryDeactivate(true);
                positionDeviceDeviceViewModel = value;
                positionDeviceDeviceViewModel.TryActivate();
                NotifyOfPropertyChange(nameof(PositionDeviceViewModel));
            }
        }

        public virtual void EnsureValid()
        {
        }

        public virtual bool HasChanges()
        {
            // Changes are counted only from the device editor.
            return PositionDeviceViewModel.HasChanges();
        }
        
        /// <summary>
        /// Saving is skipped when the device editor reports no changes. Exceptions from both the
        /// check and the save are caught here, so callers see the task complete without a fault.
        /// </summary>
        public virtual async Task SaveChangesAsync()
        {
            try
            {
                if (PositionDeviceViewModel.HasChanges())
                {
                    await PositionDeviceViewModel.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }

    class NavSystemPositionAidingViewModel : PositionAidingSectionViewModel
    {
        private PositionAidingConfig modelConfig;

        private Geographic2DProviderConfigViewModel geographic2DProviderViewModel;

        public NavSystemPositionAidingViewModel(PositionAidingConfig config, LodestarSystem lodestarSystem) : base(config, lodestarSystem)
        {
            // Built from the config's Geographic2DProviderConfig.
            Geographic2DProviderViewModel = new Geographic2DProviderConfigViewModel(Config.Geographic2DProviderConfig);
        }

        public Geographic2DProviderConfigViewModel Geographic2DProviderViewModel
        {
            get => geographic2DProviderViewModel;
            private set
            {
                if (geographic2DProviderViewModel == value)
                {
                    return;
                }

                geographic2DProviderViewModel.TryDeactivate(true);
                geographic2DProviderViewModel = value;
                geographic2DProviderViewModel.TryActivate();
                NotifyOfPropertyChange(nameof(Geographic2DProviderViewModel));
            }
        }
    }
}
