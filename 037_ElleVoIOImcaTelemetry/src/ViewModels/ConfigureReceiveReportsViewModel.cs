/*
 * Dialog screen that edits a ReceiveConfig in place: every setter writes straight into Config.
 * ReceiveReports mirrors Config.Reports, with one view model per report at the same index. Add,
 * Insert, Remove and the move commands change both lists together so the indexes stay aligned.
 * UpdateFromModel rebuilds the mirror and keeps the selection by report Id. SaveChanges forwards
 * to each report view model. RevertChanges only rebuilds from Config, so values the setters have
 * already written into Config are not undone here.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.IO.ImcaTelemetry.Models;

namespace ElleVo.IO.ImcaTelemetry.ViewModels
{
    internal sealed class ConfigureReceiveReportsViewModel : SaveableScreen
    {
        private IGeographic2DCrs geographicCRS;
        private RelayCommand addCommand;
        private RelayCommand insertCommand;
        private RelayCommand removeCommand;
        private ICommand moveUpCommand;
        private RelayCommand moveDownCommand;
        private ReceiveReportConfigViewModel selectedItem;

        public ConfigureReceiveReportsViewModel(ReceiveConfig config)
            : base(DialogButtons.Apply | DialogButtons.Cancel)
        {
            // A null config throws at once, because every property reads through it.
            Config = config ?? throw new ArgumentNullException(nameof(config));

            DisplayName = "Receive Reports";

            ReceiveReports = new BindableCollection<ReceiveReportConfigViewModel>();

            // The list of available CRSs is taken once, at construction.
            AvailableGeographicCRSs = new BindableCollection<IGeographic2DCrs>(Geodesy.Instance.Geographic2DSystems);

            UpdateFromModel();
        }

        public ReceiveConfig Config { get; }

        public bool UseSentenceTime
        {
            get => Config.UseSentenceTime;
            set
            {
                if (value == Config.UseSentenceTime) return;

                Config.UseSentenceTime = value;
                NotifyOfPropertyChange(nameof(UseSentenceTime));
                // UseSentenceTimeNot is derived from UseSentenceTime, so both are notified.
                NotifyOfPropertyChange(nameof(UseSentenceTimeNot));
            }
        }

        public bool UseSentenceTimeNot
        {
            get => !UseSentenceTime;
        }

        public string Latency
        {
            get => Config.Latency.ToAgeSecondsString(3);
            set
            {
                // Text that does not parse is ignored. A parsed value is clamped to 0–5 s, so 7 s
                // is stored as 5 s and a negative value as zero. The notification then shows the
                // clamped value.
                var newValue = value.ParseStringToTimeSpan();
                if (!newValue.HasValue || newValue == Config.Latency)
                    return;

                var secondsValue = newValue.Value;
                Config.Latency = secondsValue.Clamp(TimeSpan.Zero, TimeSpan.FromSeconds(5.0));

                NotifyOfPropertyChange(nameof(Latency));
            }
        }

        public BindableCollection<IGeographic2DCrs> AvailableGeographicCRSs { get; }

        public IGeographic2DCrs GeographicCRS
        {
            get => geographicCRS;
            set
            {
                // Null is ignored. So when UpdateFromModel finds no CRS matching
                // GeographicCrsCode, the previous selection and the stored code are both kept.
                if (value == null)
                    return;
                geographicCRS = value;
                Config.GeographicCrsCode = value.CrsCode;
                NotifyOfPropertyChange(nameof(GeographicCRS));
            }
        }

        public bool ShouldRejectStaleData
        {
            get => Config.ShouldRejectStaleData;
            set
            {
                if (value == Config.ShouldRejectStaleData)
                    return;

                Config.ShouldRejectStaleData = value;
                NotifyOfPropertyChange(nameof(ShouldRejectStaleData));
            }
        }

        public bool AutoDetectMessages
        {
            get => Config.AutoDetectMessages;
            set
            {
                if (value == Config.AutoDetectMessages)
                    return;

                Config.AutoDetectMessages = value;
                NotifyOfPropertyChange(nameof(AutoDetectMessages));
            }
        }

        public BindableCollection<ReceiveReportConfigViewModel> ReceiveReports { get; }

        public ReceiveReportConfigViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem == value) return;
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        #region AddCommand

        public ICommand AddCommand => addCommand ?? (addCommand = new RelayCommand(param => Add(), param => CanAdd()));

        /// <summary>
        /// The new report is appended to the end of both lists and then selected.
        /// </summary>
        public void Add()
        {
            var newConfig = new ReceiveReportConfig();
            Config.Reports.Add(newConfig);
            var newModel = new ReceiveReportConfigViewModel(newConfig);
            ReceiveReports.Add(newModel);
            SelectedItem = newModel;
        }

        public bool CanAdd()
        {
            // Adding needs supervisor rights, and so do inserting and removing. Moving up or down
            // does not.
            return Security.IsSupervisor;
        }

        #endregion

        #region InsertCommand

        public ICommand InsertCommand => insertCommand ?? (insertCommand = new RelayCommand(param => Insert(), param => CanInsert()));

        public void Insert()
        {
            if (!CanInsert())
            {
                return;
            }

            var newConfig = new ReceiveReportConfig();
            // The selected item's index is also its index in Config.Reports while the two lists
            // stay aligned. If the selection is at 2, the new report goes to 2 and the old item
            // shifts to 3.
            var index = ReceiveReports.IndexOf(SelectedItem);
            Config.Reports.Insert(index, newConfig);

            var newModel = new ReceiveReportConfigViewModel(newConfig);
            ReceiveReports.Insert(index, newModel);
            SelectedItem = newModel;
        }

        public bool CanInsert()
        {
            return (SelectedItem != null) && Security.IsSupervisor;
        }

        #endregion

        #region RemoveCommand

        public ICommand RemoveCommand => removeCommand ?? (removeCommand = new RelayCommand(param => Remove(), param => CanRemove()));

        public void Remove()
        {
            if (SelectedItem == null)
                return;

            // The report is removed from the model by its config object, and then from the view
            // list by its index.
            Config.Reports.Remove(SelectedItem.Config);

            var index = ReceiveReports.IndexOf(SelectedItem);
            ReceiveReports.RemoveAt(index);
            // The item before the removed one is selected. Removing index 3 selects 2, and
            // removing index 0 selects the new first item. An empty list gives Min(0, -1) = -1,
            // which clears the selection.
            index = Math.Min(Math.Max(index - 1, 0), ReceiveReports.Count - 1);
            if (index != -1)
            {
                SelectedItem = ReceiveReports[index];
            }
            else
            {
                SelectedItem = null;
            }
        }

        public bool CanRemove()
        {
            return (SelectedItem != null) && Security.IsSupervisor;
        }

        #endregion

        #region MoveUpCommand

        public ICommand MoveUpCommand => moveUpCommand ?? (moveUpCommand = new RelayCommand(param => MoveUp(), param => CanMoveUp()));

        private void MoveUp()
        {
            if (!CanMoveUp()) return;

            var index = ReceiveReports.IndexOf(SelectedItem);
            if (index > 0)
            {
                ReceiveReports.Move(index, index - 1);
                // After the view list moves, the same swap is done in Config.Reports. index is the
                // selected item's old position, so the two lists stay in the same order.
                Config.Reports[index] = Config.Reports[index - 1];
                Config.Reports[index - 1] = SelectedItem.Config;
            }
        }

        private bool CanMoveUp()
        {
            if (SelectedItem == null)
                return false;

            var index = ReceiveReports.IndexOf(SelectedItem);
            // The first item cannot move further up.
            return (index != 0);
        }

        #endregion

        #region MoveDownCommand

        public ICommand MoveDownCommand => moveDownCommand ?? (moveDownCommand = new RelayCommand(param => MoveDown(), param => CanMoveDown()));

        private void MoveDown()
        {
            if (!CanMoveDown()) return;

            var index = ReceiveReports.IndexOf(SelectedItem);
            if (index < ReceiveReports.Count - 1)
            {
                ReceiveReports.Move(index, index + 1);
                Config.Reports[index] = Config.Reports[index + 1];
                Config.Reports[index + 1] = SelectedItem.Config;
            }
        }

        private bool CanMoveDown()
        {
            // The last item cannot move further down.
            return (SelectedItem != null) && 
                (SelectedItem != ReceiveReports.Last());
        }

        #endregion

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Rebuilt again on initialization, so the list matches Config when the screen is
            // shown.
            UpdateFromModel();
        }

        public void UpdateFromModel()
        {
            // The selection is remembered by report Id before the list is cleared. If that Id is
            // no longer present, nothing is selected. With no prior selection, the first report is
            // selected, or none if the list is empty.
            var selectedId = SelectedItem?.Config.Id;

            GeographicCRS = AvailableGeographicCRSs
                .FirstOrDefault(i => i.CrsCode == Config.GeographicCrsCode);

            ReceiveReports.Clear();
            ReceiveReports.AddRange(
                Config.Reports
                    .Select(i => new ReceiveReportConfigViewModel(i)));
            SelectedItem = selectedId != null
                ? ReceiveReports.FirstOrDefault(i => i.Config.Id == selectedId)
                : ReceiveReports.FirstOrDefault();
        }

        #region SaveableScreen

        public override bool HasChanges()
        {
            // Changes are tracked by the model not the input view and the model.  When saving the model changes need to get re-validated.
            return false;
        }

        public override void SaveChanges()
        {
            // Changes are tracked by the model not the input view and the model.  When saving the model changes need to get re-validated.
            foreach (var item in ReceiveReports)
            {
                // Each report view model saves its own changes. This screen's own settings are
                // already in Config.
                item.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #endregion
    }
}
