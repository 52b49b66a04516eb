/*
 * Edits the laser's scan frequency and angular resolution. On activation it copies the laser's
 * ScanConfig into its two properties, if the laser is initialized, and subscribes to
 * ScanConfigChanged so device updates refresh the form. HasChanges compares the properties against
 * the laser's current ScanConfig; SaveChanges writes both values in one request between an access
 * mode request and RunAsync, and RevertChanges copies the model back. The option lists feed the
 * view's choices, and each pairs an enum value with its label.
 */
using ElleVo.Framework;
using ElleVo.IO.Sick.LMS1xx.Events;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    class ScanConfigViewModel : SaveableScreen
    {
        public ScanConfigViewModel(SickLMS1xx laser, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel)
            : base(buttons)
        {
            this.laser = laser;
        }
        SickLMS1xx laser;

        /// <summary>
        /// Yields the two frequencies with their labels; a new sequence is produced on every read.
        /// </summary>
        public IEnumerable<Tuple<ScanFreq, string>> ScanFrequencyOptions
        {
            get
            {
                yield return Tuple.Create(ScanFreq.Freq25, "25 Hz");
                yield return Tuple.Create(ScanFreq.Freq50, "50 Hz");
            }
        }

        private ScanFreq scanFrequency;

        /// <summary>
        /// Notifies only on a real change, so refreshing from an equal model raises nothing.
        /// </summary>
        public ScanFreq ScanFrequency
        {
            get { return scanFrequency; }
            set
            {
                if (scanFrequency != value)
                {
                    scanFrequency = value;
                    NotifyOfPropertyChange(nameof(ScanFrequency));
                }
            }
        }

        public IEnumerable<Tuple<ScanRes, string>> ScanResolutionOptions
        {
            get
            {
                yield return Tuple.Create(ScanRes.Res25, "0.25°");
                yield return Tuple.Create(ScanRes.Res50, "0.50°");
            }
        }

        private ScanRes scanResolution;

        public ScanRes ScanResolution
        {
            get { return scanResolution; }
            set
            {
                if (scanResolution != value)
                {
                    scanResolution = value;
                    NotifyOfPropertyChange(nameof(ScanResolution));
                }
            }
        }

        #region Protected Methods

        /// <summary>
        /// Runs when the laser raises ScanConfigChanged while active, overwriting unsaved edits
        /// with the device values.
        /// </summary>
        void OnScanConfigChanged(object sender, ScanConfigEventArgs e)
        {
            UpdateFromModel(e.ScanConfig);
        }

        /// <summary>
        /// Without IsInitailized the fields keep their defaults or earlier values until a change
        /// event arrives.
        /// </summary>
        protected override void OnActivate()
        {
            //Get current configuration from the laser device.
            if (laser.IsInitailized)
            {
                UpdateFromModel(laser.ScanConfig);
            }

            //Subscribe to change events from the laser device.
            laser.ScanConfigChanged += OnScanConfigChanged;

            base.OnActivate();
        }

        /// <summary>
        /// Removes the handler added in OnActivate; activations and deactivations must stay paired
        /// to avoid duplicate refreshes.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            //Unsubscribe obsolete.

            laser.ScanConfigChanged -= OnScanConfigChanged;

            base.OnDeactivate(close);
        }

        /// <summary>
        /// A null model leaves both fields as they are.
        /// </summary>
        void UpdateFromModel(ScanConfig value)
        {
            if (value == null) return;

            ScanFrequency = value.ScanFrequency;
            ScanResolution = value.ScanResolution;
        }

        /// <summary>
        /// True if either value differs, e.g. Freq50 against a model of Freq25; a null model counts
        /// as unchanged, so HasChanges is false before initialization.
        /// </summary>
        bool IsChangedFromModel(ScanConfig value)
        {
            if (value == null) return false;

            return (ScanFrequency != value.ScanFrequency) || (ScanResolution != value.ScanResolution);
        }

        public override bool HasChanges()
        {
            return IsChangedFromModel(laser.ScanConfig);
        }

        /// <summary>
        /// Does nothing, not even RunAsync, when the form matches the model. As async void, the
        /// caller returns at the first await and errors surface only through the message box.
        /// </summary>
        public override async void SaveChanges()
        {
            if (IsChangedFromModel(laser.ScanConfig))
            {
                try
                {
                    await laser.SetAuthorizedClientAccessModeAsync();

                    // Frequency and resolution are sent together, so both are written even when
                    // only one of them changed.
                    await laser.SetScanConfigAsync(scanFrequency, scanResolution);

                    await laser.RunAsync();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies the model back over the edits; with a null model the edits remain.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel(laser.ScanConfig);
        }

        #endregion
    }
}
