/*
 * Mirrors the scanner's particle, N-to-1, mean and fog filter configs into bindable properties and
 * writes back only the filters that differ. On activation it copies the current configs from
 * SickLMS1xx and subscribes to their change events; on deactivation it unsubscribes. Each filter
 * has an UpdateFromModel overload that copies its config into the properties and an
 * IsChangedFromModel overload that compares them, and HasChanges, SaveChanges and RevertChanges
 * combine these across all four filters. A null config is skipped by both overloads, so it neither
 * overwrites the properties nor counts as a change.
 */
using System;
using ElleVo.Framework;
using ElleVo.Common.Helpers;
using ElleVo.IO.Sick.LMS1xx.Events;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    internal class FilterViewModel : SaveableScreen
    {
        #region Fields

        /// <summary>
        /// Its filter configs are the saved values that the properties are compared against.
        /// </summary>
        private SickLMS1xx laser;
        private bool isNto1FilterEnabled;
        private bool isParticleFilterEnabled;
        private bool isMeanFilterEnabled;
        /// <summary>
        /// Held within LMS1xxContants.MinNumberMeanScans to MaxNumberMeanScans by the property
        /// setter.
        /// </summary>
        private ushort meanFilterScanCount;
        private bool isFogFilterEnabled;

        #endregion

        #region Constructors

        public FilterViewModel(SickLMS1xx laser, DialogButtons buttons = DialogButtons.Save | DialogButtons.Revert)
            : base(buttons)
        {
            this.laser = laser;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the other flags this property is private; it is set only from the model but still
        /// takes part in HasChanges and SaveChanges.
        /// </summary>
        private bool IsNto1FilterEnabled
        {
            get { return isNto1FilterEnabled; }
            set
            {
                if (isNto1FilterEnabled != value)
                {
                    isNto1FilterEnabled = value;
                    NotifyOfPropertyChange("IsNto1FilterEnabled");
                }
            }
        }

        public bool IsParticleFilterEnabled
        {
            get { return isParticleFilterEnabled; }
            set
            {
                if (isParticleFilterEnabled != value)
                {
                    isParticleFilterEnabled = value;
                    NotifyOfPropertyChange("IsParticleFilterEnabled");
                }
            }
        }

        public bool IsMeanFilterEnabled
        {
            get { return isMeanFilterEnabled; }
            set
            {
                if (isMeanFilterEnabled != value)
                {
                    isMeanFilterEnabled = value;
                    NotifyOfPropertyChange("IsMeanFilterEnabled");
                }
            }
        }

        public ushort MeanFilterScanCount
        {
            get { return meanFilterScanCount; }
            set
            {
                // The comparison uses the incoming value but the clamped value is stored; if the
                // model reports a count above the maximum, the field holds the maximum, so
                // IsChangedFromModel then reports the mean filter as changed.
                if (meanFilterScanCount != value)
                {
                    meanFilterScanCount = value.Clamp(LMS1xxContants.MinNumberMeanScans, LMS1xxContants.MaxNumberMeanScans); ;
                    NotifyOfPropertyChange("MeanFilterScanCount");
                }
            }
        }

        public bool IsFogFilterEnabled
        {
            get { return isFogFilterEnabled; }
            set
            {
                if (isFogFilterEnabled != value)
                {
                    isFogFilterEnabled = value;
                    NotifyOfPropertyChange("IsFogFilterEnabled");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each handler copies only the config it reports, so pending edits to the other filters
        /// stay.
        /// </summary>
        private void OnParticleFilterConfigChanged(object sender, ParticleFilterConfigEventArgs e)
        {
            UpdateFromModel(e.ParticleFilterConfig);
        }

        private void OnNto1FilterConfigChanged(object sender, Nto1FilterConfigEventArgs e)
        {
            UpdateFromModel(e.Nto1FilterConfig);
        }

        private void OnMeanFilterConfigChanged(object sender, MeanFilterConfigEventArgs e)
        {
            UpdateFromModel(e.MeanFilterConfig);
        }

        private void OnFogFilterConfigChanged(object sender, FogFilterConfigEventArgs e)
        {
            UpdateFromModel(e.FogFilterConfig);
        }
       
        #endregion

        #region Implement SaveableScreen

        protected override void OnActivate()
        {
            // Properties are filled from the current configs before the handlers are attached.
            UpdateFromModel(laser.ParticleFilterConfig);
            UpdateFromModel(laser.Nto1FilterConfig);
            UpdateFromModel(laser.MeanFilterConfig);
            UpdateFromModel(laser.FogFilterConfig);

            laser.ParticleFilterConfigChanged += OnParticleFilterConfigChanged;
            laser.Nto1FilterConfigChanged += OnNto1FilterConfigChanged;
            laser.MeanFilterConfigChanged += OnMeanFilterConfigChanged;
            laser.FogFilterConfigChanged += OnFogFilterConfigChanged;

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            laser.ParticleFilterConfigChanged -= OnParticleFilterConfigChanged;
            laser.Nto1FilterConfigChanged -= OnNto1FilterConfigChanged;
            laser.MeanFilterConfigChanged -= OnMeanFilterConfigChanged;
            laser.FogFilterConfigChanged -= OnFogFilterConfigChanged;

            base.OnDeactivate(close);
        }

        private void UpdateFromModel(ParticleFilterConfig value)
        {
            if (value == null)
                return;

            IsParticleFilterEnabled = value.IsEnabled;
        }

        private void UpdateFromModel(Nto1FilterConfig value)
        {
            if (value == null)
                return;

            IsNto1FilterEnabled = value.IsEnabled;
        }

        /// <summary>
        /// Copies both the flag and the scan count; the count passes through the clamping setter.
        /// </summary>
        private void UpdateFromModel(MeanFilterConfig value)
        {
            if (value == null)
                return;

            IsMeanFilterEnabled = value.IsEnabled;
            MeanFilterScanCount = value.NumberOfScans;
        }

        private void UpdateFromModel(FogFilterConfig value)
        {
            if (value == null)
                return;

            IsFogFilterEnabled = value.IsEnabled;
        }

        private bool IsChangedFromModel(ParticleFilterConfig value)
        {
            if (value == null)
                return false;

            return isParticleFilterEnabled != value.IsEnabled;
        }

        private bool IsChangedFromModel(Nto1FilterConfig value)
        {
            if (value == null)
                return false;

            return isNto1FilterEnabled != value.IsEnabled;
        }

        /// <summary>
        /// A difference in either the flag or the scan count counts as a change, even while the
        /// filter is disabled.
        /// </summary>
        private bool IsChangedFromModel(MeanFilterConfig value)
        {
            if (value == null)
                return false;

            return isMeanFilterEnabled != value.IsEnabled ||
                meanFilterScanCount != value.NumberOfScans;
        }

        private bool IsChangedFromModel(FogFilterConfig value)
        {
            if (value == null)
                return false;

            return isFogFilterEnabled != value.IsEnabled;
        }
        /// <summary>
        /// Stops at the first filter found changed.
        /// </summary>
        public override bool HasChanges()
        {
            return IsChangedFromModel(laser.ParticleFilterConfig) ||
                IsChangedFromModel(laser.Nto1FilterConfig) ||
                IsChangedFromModel(laser.MeanFilterConfig) ||
                IsChangedFromModel(laser.FogFilterConfig);
        }
        /// <summary>
        /// Enters authorized client access mode once, sends a set command only for each filter
        /// whose properties differ from the laser's config as read at that moment, then calls
        /// RunAsync. An exception ends the remaining commands and is shown in a message box; being
        /// async void, the method returns to its caller before the commands finish.
        /// </summary>
        public override async void SaveChanges()
        {
            try
            {
                await laser.SetAuthorizedClientAccessModeAsync();

                if (IsChangedFromModel(laser.ParticleFilterConfig))
                {
                    await laser.SetParticleFilterAsync(isParticleFilterEnabled);
                }

                if (IsChangedFromModel(laser.Nto1FilterConfig))
                {
                    await laser.SetNto1FilterAsync(isNto1FilterEnabled);
                }

                if (IsChangedFromModel(laser.MeanFilterConfig))
                {
                    await laser.SetMeanFilterAsync(isMeanFilterEnabled, meanFilterScanCount);
                }

                if (IsChangedFromModel(laser.FogFilterConfig))
                {
                    await laser.SetFogFilterAsync(isFogFilterEnabled);
                }

                await laser.RunAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Overwrites the properties from the laser's current configs; a null config leaves its
        /// properties as they are.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel(laser.ParticleFilterConfig);
            UpdateFromModel(laser.Nto1FilterConfig);
            UpdateFromModel(laser.MeanFilterConfig);
            UpdateFromModel(laser.FogFilterConfig);
        }
        #endregion
    }
}
