using System;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Forssea.Models;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Forssea.ViewModels
{
    /// <summary>
    /// Edits a copy of the strategy's config, so nothing reaches the strategy until SaveChanges.
    /// </summary>
    class VLocConfigViewModel : Screen
    {
        private readonly VlocStrategy vlocStrategy;

        public VLocConfigViewModel(VlocStrategy vlocStrategy)
        {
            this.vlocStrategy = vlocStrategy;
            DisplayName = "Configure VLOC";
            UpdateFromModel();
        }

        public VLocConfig Config { get; private set; }

        public bool UseSentenceTime
        {
            get { return Config.UseSentenceTime; }
            set { Config.UseSentenceTime = value; }
        }

        public string Latency
        {
            get => Config.Latency.ToAgeSecondsString(3);
            set
            {
                var tSpn = value.ParseStringToTimeSpan();
                // Input that fails to parse, or that matches the current value, is ignored without
                // raising a change notification.
                if (tSpn == Config.Latency || tSpn == null) { return; }
                // Limited to between 0 and 2 s; for example, entering 5 s stores 2 s.
                Config.Latency = MathHelpers.Clamp(tSpn.Value, TimeSpan.Zero, TimeSpan.FromSeconds(2));
                NotifyOfPropertyChange();
            }
        }

        public string ExpectedUpdateFrequency
        {
            get => Config.ExpectedUpdateFrequency.ToString("0.000 Hz");
            set
            {
                var val = value.ExtractNumber();
                if (!val.IsValid() || val == Config.ExpectedUpdateFrequency) { return; }
                // Zero or negative values are rejected, but a notification is still raised so the
                // view shows the old value again.
                if (val > 0)
                {
                    Config.ExpectedUpdateFrequency = val;
                }
                NotifyOfPropertyChange();
            }
        }

        public string MarkerIds
        {
            get => Config.MarkerIds;
            set { Config.MarkerIds = value; }
        }
        
        private void UpdateFromModel()
        {
            Config = new VLocConfig(vlocStrategy.Config);
            // Raising the notification on the new copy is what keeps the dialog buttons bound.
            NotifyOfPropertyChange(); // the ViewModel looks at this and only hooks into the OK/Cancel/Apply buttons if it's changed (see Screen.cs in caliburn)
        }

        public bool HasChanges()
        {
            // Compares the edited copy with the live config by value, using VLocConfig.Equals.
            return !Config.Equals(vlocStrategy.Config);
        }

        public void SaveChanges()
        {
            vlocStrategy.UpdateConfig(Config);
            // Takes a fresh copy so the next round of edits does not alias the stored config.
            UpdateFromModel();
        }

        public void RevertChanges()
        {
            UpdateFromModel();
        }

        public void Ok()
        {
            if (HasChanges()) { SaveChanges(); }
            TryClose();
        }

        public void Cancel()
        {
            // NOTE: This always gets called if the CancelButton is in the viewport when Apply() or OK() are called (the the Caliburn Base will do a TryClose on the view)
            // This is NOT meant to discard values and close the dialog, but is simply called because the default button is the CancelButton
            TryClose();
        }
    }
}
