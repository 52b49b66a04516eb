/*
 * Edits the laser's scan output data format (two echo channels, remission on/off and resolution,
 * output interval) and its output angle range in one dialog. On activation it copies the laser's
 * current ScanOutputDataFormat and ScanOutputRange into its properties and subscribes to the
 * laser's change events, so device updates refresh the form while it is shown. HasChanges and
 * SaveChanges compare the properties against the laser's current models, and SaveChanges writes
 * only the parts that differ, between an access mode request and a RunAsync call. RevertChanges
 * copies the models back over the edits.
 */
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.IO.Sick.LMS1xx.Events;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    class OutputDataFormatViewModel : SaveableScreen
    {
        /// <summary>
        /// The laser is kept for every later read and write; buttons default to Ok plus Cancel and
        /// are handed to SaveableScreen.
        /// </summary>
        public OutputDataFormatViewModel(SickLMS1xx laser, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel)
            : base(buttons)
        {
            this.laser = laser;
        }
        /// <summary>
        /// Source of the models that edits are compared against and target of every save; it is
        /// never replaced after construction.
        /// </summary>
        SickLMS1xx laser;

        private bool isEcho1Enabled;

        /// <summary>
        /// Each setter raises a change notification only when the value differs, so UpdateFromModel
        /// with equal values raises nothing.
        /// </summary>
        public bool IsEcho1Enabled
        {
            get { return isEcho1Enabled; }
            set
            {
                if (isEcho1Enabled != value)
                {
                    isEcho1Enabled = value;
                    NotifyOfPropertyChange(nameof(IsEcho1Enabled));
                }
            }
        }

        private bool isEcho2Enabled;

        public bool IsEcho2Enabled
        {
            get { return isEcho2Enabled; }
            set
            {
                if (isEcho2Enabled != value)
                {
                    isEcho2Enabled = value;
                    NotifyOfPropertyChange(nameof(IsEcho2Enabled));
                }
            }
        }

        private bool isRemissionEnabled;

        public bool IsRemissionEnabled
        {
            get { return isRemissionEnabled; }
            set
            {
                if (isRemissionEnabled != value)
                {
                    isRemissionEnabled = value;
                    NotifyOfPropertyChange(nameof(IsRemissionEnabled));
                }
            }
        }

        /// <summary>
        /// Pairs each resolution with its display label; a new sequence is produced on every read
        /// of the property.
        /// </summary>
        public IEnumerable<Tuple<RemisionResolution, string>> RemissionResolutionOptions
        {
            get
            {
                yield return Tuple.Create(RemisionResolution.Res8Bit, "8 bit");
                yield return Tuple.Create(RemisionResolution.Res16Bit, "16 bit");
            }
        }

        private RemisionResolution remisionResolution;

        public RemisionResolution RemisionResolution
        {
            get { return remisionResolution; }
            set
            {
                if (remisionResolution != value)
                {
                    remisionResolution = value;
                    NotifyOfPropertyChange(nameof(RemisionResolution));
                }
            }
        }

        private ushort outputInterval;

        /// <summary>
        /// The inequality test uses the incoming value, while the stored value is the result of
        /// MathHelpers.Clamp with LMS1xxContants.MinOutputInterval and MaxOutputInterval.
        /// </summary>
        public ushort OutputInterval
        {
            get { return outputInterval; }
            set
            {
                if (outputInterval != value)
                {
                    outputInterval = MathHelpers.Clamp(value, LMS1xxContants.MinOutputInterval, LMS1xxContants.MaxOutputInterval);
                    NotifyOfPropertyChange(nameof(OutputInterval));
                }
            }
        }

        private int startAngle;

        /// <summary>
        /// Start and stop angles both go through MathHelpers.Clamp with the same
        /// LMS1xxContants.MinAngleDegrees and MaxAngleDegrees bounds.
        /// </summary>
        public int StartAngle
        {
            get { return startAngle; }
            set
            {
                if (startAngle != value)
                {
                    startAngle = MathHelpers.Clamp(value, LMS1xxContants.MinAngleDegrees, LMS1xxContants.MaxAngleDegrees); ;
                    NotifyOfPropertyChange(nameof(StartAngle));
                }
            }
        }

        private int stopAngle;

        public int StopAngle
        {
            get { return stopAngle; }
            set
            {
                if (stopAngle != value)
                {
                    stopAngle = MathHelpers.Clamp(value, LMS1xxContants.MinAngleDegrees, LMS1xxContants.MaxAngleDegrees); ;
                    NotifyOfPropertyChange(nameof(StopAngle));
                }
            }
        }

        #region Protected Methods

        /// <summary>
        /// Runs when the laser raises ScanOutputRangeChanged while this screen is active and
        /// overwrites any unsaved angle edits with the new range.
        /// </summary>
        void OnScanOutputRangeChanged(object sender, ScanOutputRangeEventArgs e)
        {
            UpdateFromModel(e.ScanOutputRange);
        }

        /// <summary>
        /// Runs when the laser raises ScanOutputDataFormatChanged and overwrites any unsaved format
        /// edits with the device values.
        /// </summary>
        void OnScanOutputDataFormatChanged(object sender, ScanOutputDataFormatEventArgs e)
        {
            UpdateFromModel(e.ScanOutputDataFormat);
        }

        /// <summary>
        /// Reads the current models only once the laser reports IsInitailized; before that the
        /// fields keep their previous values until a change event arrives.
        /// </summary>
        protected override void OnActivate()
        {
            //Get current configuration from the laser device.
            if (laser.IsInitailized)
            {
                UpdateFromModel(laser.ScanOutputDataFormat);

                UpdateFromModel(laser.ScanOutputRange);
            }

            //Subscribe to change events from the laser device.
            laser.ScanOutputDataFormatChanged += OnScanOutputDataFormatChanged;
            laser.ScanOutputRangeChanged += OnScanOutputRangeChanged;

            base.OnActivate();
        }

        /// <summary>
        /// Removes exactly the handlers added in OnActivate, so activations and deactivations must
        /// stay paired to avoid duplicate refreshes.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            //Unsubscribe obsolete.

            laser.ScanOutputDataFormatChanged -= OnScanOutputDataFormatChanged;
            laser.ScanOutputRangeChanged -= OnScanOutputRangeChanged;

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Copies device values through the property setters rather than the fields, so OutputRate
        /// is stored via the clamp and each change notifies the view. A null model leaves every
        /// field untouched.
        /// </summary>
        void UpdateFromModel(ScanOutputDataFormat value)
        {
            if (value == null) return;

            IsEcho1Enabled = value.IsChannel1Enabled;
            IsEcho2Enabled = value.IsChannel2Enabled;
            IsRemissionEnabled = value.IsRemissionEnabled;
            RemisionResolution = value.RemisionResolution;
            OutputInterval = value.OutputRate;
        }

        /// <summary>
        /// True if any of the five values differs; for example IsEcho2Enabled true against
        /// IsChannel2Enabled false gives true. A null model counts as unchanged.
        /// </summary>
        bool IsChangedFromModel(ScanOutputDataFormat value)
        {
            if (value == null) return false;

            return (IsEcho1Enabled != value.IsChannel1Enabled)
                || (IsEcho2Enabled != value.IsChannel2Enabled)
                || (IsRemissionEnabled != value.IsRemissionEnabled)
                || (RemisionResolution != value.RemisionResolution)
                || (OutputInterval != value.OutputRate);
        }

        /// <summary>
        /// Copies the angles through the setters, so they are clamped too; a null range leaves the
        /// current angles.
        /// </summary>
        void UpdateFromModel(ScanOutputRange value)
        {
            if (value == null) return;

            StartAngle = value.StartAngle;
            StopAngle = value.StopAngle;
        }

        /// <summary>
        /// For example StartAngle -45 against a model start of -50 gives true even when both stop
        /// angles match.
        /// </summary>
        bool IsChangedFromModel(ScanOutputRange value)
        {
            if (value == null) return false;

            return (StartAngle != value.StartAngle)
                || (StopAngle != value.StopAngle);
        }

        /// <summary>
        /// Reports no changes when both models are null, for example before the laser is
        /// initialized, whatever the form holds.
        /// </summary>
        public override bool HasChanges()
        {
            return IsChangedFromModel(laser.ScanOutputDataFormat) || IsChangedFromModel(laser.ScanOutputRange);
        }

        /// <summary>
        /// As async void, the caller returns at the first incomplete await and cannot observe
        /// completion; the catch below is the only error handling. Each step awaits the previous
        /// one, so a failure in the access mode request skips both writes and RunAsync.
        /// </summary>
        public override async void SaveChanges()
        {
            try
            {
                await laser.SetAuthorizedClientAccessModeAsync();

                // The model is read again at this point, so a change event between HasChanges and
                // here changes what gets written.
                if (IsChangedFromModel(laser.ScanOutputDataFormat))
                {
                    // The two channel flags, the remission settings and the rate go into the new
                    // format.
                    await laser.SetScanDataFormatAsync(
                        new ScanOutputDataFormat()
                        {
                            IsChannel1Enabled = isEcho1Enabled,
                            IsChannel2Enabled = isEcho2Enabled,
                            IsRemissionEnabled = isRemissionEnabled,
                            RemisionResolution = remisionResolution,
                            OutputRate = outputInterval
                        });
                }

                if (IsChangedFromModel(laser.ScanOutputRange))
                {
                    // Passes the backing fields, which already hold the clamped angles.
                    await laser.SetScanOutputRangeAsync(startAngle, stopAngle);
                }

                // RunAsync is called even when neither part differed from the model.
                await laser.RunAsync();
            }
            catch (Exception ex)
            {
                // Any failure in the sequence ends it here; steps already awaited are not undone.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Discards edits by copying the models back; where a model is null, the edits for that
        /// part remain.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel(laser.ScanOutputDataFormat);
            UpdateFromModel(laser.ScanOutputRange);
        }

        #endregion
    }
}
