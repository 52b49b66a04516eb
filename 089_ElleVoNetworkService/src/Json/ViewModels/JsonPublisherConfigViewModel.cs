/*
 * Dialog view model that edits the JSON publisher settings on a detached copy of its Config. Edits
 * reach the publisher only through ApplyChanges, which Ok calls before closing, while Cancel and
 * RevertChanges drop them. Vessel reports are edited through a separate collection of row view
 * models, which ApplyChanges writes back into the copy before passing it to
 * JsonPublisher.UpdateConfig. After applying, the copy is rebuilt from the publisher, so the
 * dialog does not share objects with the running config.
 */
namespace ElleVo.NetworkService.Json.ViewModels
{
    using System;
    using System.Diagnostics;
    using System.Linq;

    using Caliburn.Micro;

    using ElleVo.Common.Helpers;
    using ElleVo.Common.Time;
    using ElleVo.Framework;
    using ElleVo.NetworkService.Json.Models;

    internal sealed class JsonPublisherConfigViewModel : Screen
    {
        private VesselReportConfigViewModel selectedVesselReport;

        public JsonPublisherConfigViewModel(JsonPublisher jsonPublisher)
        {
            // A null publisher throws, since every other member reads its Config.
            this.JsonPublisher = jsonPublisher ?? throw new ArgumentNullException();
            this.DisplayName = "Config Shared JSON";
            this.VesselReports = new BindableCollection<VesselReportConfigViewModel>();
            this.UpdateFromModel();
        }

        public JsonPublisher JsonPublisher { get; }

        public JsonPublisherConfig Config { get; private set; }

        public bool Enabled
        {
            get => this.Config.Enabled;
            set
            {
                if (this.Config.Enabled == value)
                {
                    return;
                }

                this.Config.Enabled = value;
                this.NotifyOfPropertyChange();
            }
        }

        public string Url
        {
            get => this.Config.Url;
            set
            {
                if (this.Config.Url == value)
                {
                    return;
                }

                this.Config.Url = value;
                this.NotifyOfPropertyChange();
            }
        }

        public string Group
        {
            get => this.Config.Group;
            set
            {
                if (this.Config.Group == value)
                {
                    return;
                }

                this.Config.Group = value;
                this.NotifyOfPropertyChange();
            }
        }

        public string ApiKey
        {
            get => this.Config.ApiKey;
            set
            {
                if (this.Config.ApiKey == value)
                {
                    return;
                }

                this.Config.ApiKey = value;
                this.NotifyOfPropertyChange();
            }
        }

        public string PublishInterval
        {
            get => $"{this.Config.PublishInterval.TotalSeconds:0.0} s";
            set
            {
                try
                {
                    // The copy's setter clamps the parsed value, so 0.2 s is stored as 1 s, and no
                    // change notification is raised here. Unparsable text is ignored.
                    this.Config.PublishInterval = value.FromSecondsString();
                }
                catch
                {
                    // ignored
                }
            }
        }

        public string MaxAge
        {
            get => $"{this.Config.MaxAge.TotalSeconds:0.0} s";
            set
            {
                try
                {
                    // Stored through the config's clamp, so anything under 30 s is kept as 30 s;
                    // unparsable text is ignored.
                    this.Config.MaxAge = value.FromSecondsString();
                }
                catch
                {
                    // ignored
                }
            }
        }

        public BindableCollection<VesselReportConfigViewModel> VesselReports { get; }

        public VesselReportConfigViewModel SelectedVesselReport
        {
            get => this.selectedVesselReport;
            set
            {
                if (ReferenceEquals(this.selectedVesselReport, value))
                {
                    return;
                }

                this.selectedVesselReport = value;
                this.NotifyOfPropertyChange();
            }
        }

        public void AddSource()
        {
            // The new entry's Id follows the last row's Id, and the entry is selected right away.
            var next = new VesselReportConfigViewModel(VesselReportConfig.CreateNext(this.VesselReports.Select(i => i.Config)));
            this.VesselReports.Add(next);
            this.SelectedVesselReport = next;
        }

        public void RemoveSource()
        {
            if (this.SelectedVesselReport == null)
            {
                return;
            }

            var index = this.VesselReports.IndexOf(this.SelectedVesselReport);
            this.VesselReports.RemoveAt(index);

            // Keeps the same position selected, or the new last row when the last one was removed.
            // With an empty list the index stays -1 and the selection is cleared.
            index = MathHelpers.Clamp(index, -1, this.VesselReports.Count - 1);
            if (index != -1)
            {
                this.SelectedVesselReport = this.VesselReports[index];
            }
            else
            {
                this.SelectedVesselReport = null;
            }
        }

        public void UpdateFromModel()
        {
            // A fresh copy each time, so the dialog's edits do not touch the publisher's live
            // config.
            this.Config = new JsonPublisherConfig(this.JsonPublisher.Config);

            this.VesselReports.Clear();
            // The row view models wrap the copy's own VesselReportConfig objects.
            this.VesselReports.AddRange(this.Config.VesselReports.Select(i => new VesselReportConfigViewModel(i)));
        }

        public bool HasChanges()
        {
            return !this.Config.Equals(this.JsonPublisher.Config);
        }

        public void ApplyChanges()
        {
            // Added and removed rows exist only in the collection until this point, so the copy's
            // list is rebuilt from it before being handed over.
            this.Config.VesselReports = this.VesselReports.Select(i => i.Config).ToList();
            // UpdateConfig copies the config again and ignores one equal to the current settings,
            // so applying unchanged settings restarts nothing.
            this.JsonPublisher.UpdateConfig(this.Config);

            this.UpdateFromModel();
        }

        public void RevertChanges()
        {
            this.UpdateFromModel();
        }

        public void Ok()
        {
            try
            {
                // An exception while applying, such as an invalid Url, keeps the dialog open and
                // shows the message.
                this.ApplyChanges();
                this.TryClose(true);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to update JsonPublisher config. " + e.Message);
                MessageBox.Show(e.Message);
            }
        }

        public void Cancel()
        {
            // Closes without applying anything.
            this.TryClose(false);
        }
    }
}
