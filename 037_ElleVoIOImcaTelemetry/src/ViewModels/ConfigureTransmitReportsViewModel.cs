/*
 * Edits a TransmitConfig in place: the interval, enabled flag and CRS setters write straight into
 * Config, and each report is wrapped in a TransmitReportConfigViewModel. TransmitReports is kept
 * parallel to Config.Reports, so add, insert, remove and move change both lists at the same index.
 * Every report editor receives the same lists of body state sources, route guidance calculations
 * and anchor spread sources, built once in the constructor. UpdateFromModel rebuilds the wrappers
 * from Config and restores the selection by report Id.
 */
namespace ElleVo.IO.ImcaTelemetry.ViewModels
{
    using System;
    using System.Windows.Input;
    using Common.Commands;
    using Common.Helpers;
    using Geodetics;
    using Caliburn.Micro;
    using Models;
    using NavViewCore.Observations;
    using System.Linq;

    internal sealed class ConfigureTransmitReportsViewModel : Screen
    {
        /// <summary>
        /// Shared lists handed to every report editor rather than rebuilt per report.
        /// </summary>
        private readonly BindableCollection<BodyStateDataSource> availableBodyStateDataSources;
        private readonly BindableCollection<Guidance.Calculations.PointToRouteGuidance> availableRouteGuidanceCalculations;
        private readonly BindableCollection<DataSource<AnchorSpreadObservation>> availableAnchorSpreadDataSources;

        public ConfigureTransmitReportsViewModel(TransmitConfig config)
        {
            Config = config ?? throw new ArgumentNullException("config");
            DisplayName = "Transmit Reports";
            TransmitReports = new BindableCollection<TransmitReportConfigViewModel>();
            AvailableGeographicCRSs = new BindableCollection<IGeographic2DCrs>(Geodesy.Instance.Geographic2DSystems);
            availableBodyStateDataSources = new BindableCollection<BodyStateDataSource>(TransmitReportConfig.AvailableBodyDataSources);
            availableRouteGuidanceCalculations = new BindableCollection<Guidance.Calculations.PointToRouteGuidance>(RouteGuidanceManager.AvailableRouteGuidanceCalculations());
            availableAnchorSpreadDataSources = new BindableCollection<DataSource<AnchorSpreadObservation>>(TransmitReportConfig.AvailableAnchorSpreadDataSources);
            UpdateFromModel();
        }

        public TransmitConfig Config { get; }

        public bool IsEnabled
        {
            get
            {
                return Config.IsEnabled;
            }
            set
            {
                Config.IsEnabled = value;
            }
        }

        public TimeSpan OutputInterval
        {
            get
            {
                return Config.OutputInterval;
            }
            set
            {
                // Out-of-range intervals are pulled to the nearest limit, so a value below
                // MinOutputInterval is stored as MinOutputInterval.
                Config.OutputInterval = MathHelpers.Clamp(value, TransmitConfig.MinOutputInterval, TransmitConfig.MaxOutputInterval);
            }
        }

        public BindableCollection<IGeographic2DCrs> AvailableGeographicCRSs { get; }

        private IGeographic2DCrs geographicCRS;
        public IGeographic2DCrs GeographicCRS
        {
            get
            {
                return geographicCRS;
            }
            set
            {
                // UpdateFromModel passes null when no available CRS matches the stored code;
                // ignoring it leaves the stored code and the previous selection unchanged.
                if (value == null)
                    return;

                geographicCRS = value;
                Config.GeographicCrsCode = value.CrsCode;
                NotifyOfPropertyChange(() => GeographicCRS);
            }
        }

        public BindableCollection<TransmitReportConfigViewModel> TransmitReports { get; }

        private TransmitReportConfigViewModel selectedItem;
        public TransmitReportConfigViewModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (selectedItem == value)
                { return; }
                selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        private RelayCommand addCommand;
        public ICommand AddCommand => addCommand ?? (addCommand = new RelayCommand((param) => Add(), param => CanAdd()));

        public void Add()
        {
            var config = new TransmitReportConfig();
            // The model entry is appended before its wrapper so both lists keep the same order.
            Config.Reports.Add(config);
            var vm = new TransmitReportConfigViewModel(config, availableBodyStateDataSources, availableRouteGuidanceCalculations, availableAnchorSpreadDataSources);
            TransmitReports.Add(vm);
            SelectedItem = vm;
        }

        public bool CanAdd()
        {
            return Common.Security.IsSupervisor;
        }

        private RelayCommand insertCommand;
        public ICommand InsertCommand => insertCommand ?? (insertCommand = new RelayCommand((param) => Insert(), param => CanInsert()));

        public void Insert()
        {
            // Insert is public and can run without the command; with no selection IndexOf would
            // give -1.
            if (!CanInsert())
            { return; }

            var config = new TransmitReportConfig();
            // The new report takes the selected one's position and pushes it down: with the
            // selection at index 2, the new report lands at 2 and the old one moves to 3.
            int index = TransmitReports.IndexOf(SelectedItem);
            Config.Reports.Insert(index, config);

            var vm = new TransmitReportConfigViewModel(config, availableBodyStateDataSources, availableRouteGuidanceCalculations, availableAnchorSpreadDataSources);
            TransmitReports.Insert(index, vm);
            SelectedItem = vm;
        }

        public bool CanInsert()
        {
            return (SelectedItem != null) && Common.Security.IsSupervisor;
        }

        private RelayCommand removeCommand;
        public ICommand RemoveCommand => removeCommand ?? (removeCommand = new RelayCommand((param) => Remove(), param => CanRemove()));

        public void Remove()
        {
            if (SelectedItem == null)
            { return; }

            // The model entry is removed by reference and the wrapper by its index.
            Config.Reports.Remove(SelectedItem.Config);

            int index = TransmitReports.IndexOf(SelectedItem);
            TransmitReports.RemoveAt(index);

            // Selection moves to the report above the removed one: removing index 3 selects index
            // 2.
            index--;
            // Stepping up stops at the top; an empty list leaves nothing selected.
            index = Math.Max(index, 0);
            SelectedItem = index < TransmitReports.Count ? TransmitReports[index] : null;
        }

        public bool CanRemove()
        {
            return SelectedItem != null && Common.Security.IsSupervisor;
        }
        
        private ICommand moveUpCommand;   
        /// <summary>
        /// Gets the move up command, or creates it.
        /// </summary>
        public ICommand MoveUpCommand => moveUpCommand ?? (moveUpCommand = new RelayCommand((param) => MoveUp(), (param) => CanMoveUp()));

        private void MoveUp()
        {
            if (!CanMoveUp())
            { return; }

            // Moves the wrapper and swaps the two model entries, relying on both lists being
            // parallel. At index 2 the wrapper goes to 1, Config.Reports[2] takes the former entry
            // at 1, and entry 1 becomes the selected report's config.
            int index = TransmitReports.IndexOf(SelectedItem);
            if (index > 0)
            {
                TransmitReports.Move(index, index - 1);
                Config.Reports[index] = Config.Reports[index - 1];
                Config.Reports[index - 1] = SelectedItem.Config;
            }
        }

        private bool CanMoveUp()
        {
            return SelectedItem != null && TransmitReports.IndexOf(SelectedItem) != 0;
        }

        private RelayCommand moveDownCommand;
        /// <summary>
        /// Gets the move down command, or creates it.
        /// </summary>
        public ICommand MoveDownCommand => moveDownCommand ?? (moveDownCommand = new RelayCommand((param) => MoveDown(), (param) => CanMoveDown()));

        private void MoveDown()
        {
            if (!CanMoveDown())
            { return; }

            // Mirror of MoveUp: at index 2 the wrapper goes to 3 and the model entries at 2 and 3
            // are swapped.
            int index = TransmitReports.IndexOf(SelectedItem);
            if (index < TransmitReports.Count-1)
            {
                TransmitReports.Move(index, index + 1);
                Config.Reports[index] = Config.Reports[index + 1];
                Config.Reports[index + 1] = SelectedItem.Config;
            }
        }

        private bool CanMoveDown()
        {
            // The null check short-circuits, so Last runs only when a report is selected.
            return SelectedItem != null && TransmitReports.Last() != SelectedItem;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UpdateFromModel();
        }

        public void UpdateFromModel()
        {
            // The selected report's Id is kept so the selection survives the rebuild below.
            var selectedId = SelectedItem?.Config.Id;

            GeographicCRS = AvailableGeographicCRSs.FirstOrDefault(i=>i.CrsCode == Config.GeographicCrsCode);
            TransmitReports.Clear();
            TransmitReports.AddRange(Config.Reports.Select(i=> new TransmitReportConfigViewModel(i, availableBodyStateDataSources, availableRouteGuidanceCalculations, availableAnchorSpreadDataSources)));
            // With a remembered Id the matching report is selected, or none if it is gone; with no
            // previous selection the first report is selected, or null for an empty list.
            SelectedItem = selectedId.HasValue ? TransmitReports.FirstOrDefault(i => i.Config.Id == selectedId) : TransmitReports.FirstOrDefault();
        }
    }
}
