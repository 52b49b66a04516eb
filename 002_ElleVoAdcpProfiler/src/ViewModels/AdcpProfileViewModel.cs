/*
 * Wraps ADCP profile models in view models for display. The factory picks a continuous or static
 * view model from the profile's runtime type. The abstract base holds the profile, exposes its
 * name and two commands, and refreshes bound views whenever the profile raises ConfigChanged. The
 * subscription made in the constructor is dropped only when the screen is deactivated with close
 * set. Subclasses supply Type and enable editing or resetting by overriding the Can methods
 * together with the actions.
 */
using Caliburn.Micro;
using ElleVo.AdcpProfiler.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using System;
using System.Windows.Input;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal static class AdcpProfileViewModelFactory
    {
        public static AdcpProfileViewModel CreateViewModel(IAdcpProfile profile)
        {
            // ContinuousProfile is tested first, so any subclass of it, such as
            // RealTimeContinuousProfile, gets the continuous view model.
            if (profile is ContinuousProfile) return new ContinuousProfileViewModel(profile as ContinuousProfile);
            if (profile is StaticProfile) return new StaticProfileViewModel(profile as StaticProfile);
            // Any profile that is neither continuous nor static throws here rather than returning
            // null.
            throw new NotImplementedException("Unknown ADCP Profile Type");
        }
    }

    internal abstract class AdcpProfileViewModel : Screen
    {
        protected readonly IAdcpProfile profile;
        private RelayCommand editSettingsCommand;

        protected AdcpProfileViewModel(IAdcpProfile profile)
        {
            this.profile = profile;
            this.profile.ConfigChanged += OnConfigChanged;
        }

        private void OnConfigChanged(Object sender, EventArgs e)
        {
            Refresh();
        }

        protected override void OnDeactivate(Boolean close)
        {
            if (close)
            {
                profile.ConfigChanged -= OnConfigChanged;
            }
            base.OnDeactivate(close);
        }

        public IAdcpProfile Model
        {
            get { return profile; }
        }

        public String Name
        {
            get { return profile.Name; }
        }

        public abstract String Type { get; }

        public ICommand EditSettingsCommand
        {
            get
            {
                // Built once on first read and cached; can-execute calls CanEditSettings, which is
                // false in the base class, so the command stays disabled unless a subclass
                // overrides it.
                return editSettingsCommand ?? (editSettingsCommand = new RelayCommand(
                      param => EditSettings(),
                      param => CanEditSettings())
                    );
            }
        }
        protected virtual void EditSettings()
        {
        }

        public virtual Boolean CanEditSettings()
        {
            return false;
        }

        private RelayCommand resetCommand;

        public ICommand ResetCommand
        {
            get
            {
                return resetCommand ?? (resetCommand = new RelayCommand(
                      param => Reset(),
                      param => CanReset())
                    );
            }
        }

        protected virtual void Reset()
        {
        }

        public virtual Boolean CanReset()
        {
            return false;
        }
    }
}
