/*
 * Backs the dialog that edits a geoid transformation's settings. It fills selection lists from the
 * real-time observation service, the config's option lists and the available vertical CRSs. It
 * then works on a copy of the calculation's config made in UpdateFromModel, so edits do not reach
 * the running calculation. Selected sources and the CRS are kept as objects for binding, while
 * their ids or code go into the copy. SaveChanges hands a further copy to UpdateConfig, which
 * reloads the geoid file and restarts processing; RevertChanges takes a fresh copy.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Calculations.Geoid.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using Microsoft.Win32;

namespace ElleVo.Calculations.Geoid.ViewModels
{
    internal class ConfigureGeoidTransformationViewModel : SaveableScreen
    {
        private readonly GeoidTransformation calculation;
        private bool isReadOnly;

        private DataSource<Geographic2DObservation> geographic2DDataSource;
        private DataSource<ElevationObservation> elevationDataSource;
        private IVerticalCrs verticalCrs;

        public ConfigureGeoidTransformationViewModel(GeoidTransformation calculation, DialogButtons buttons)
            : base(buttons)
        {
            this.calculation = calculation;
            // Users who are not supervisors get a read-only form; IsEnabled is its inverse for
            // binding.
            isReadOnly = !Security.IsSupervisor;
            // Source lists are taken once, at construction, so sources added later are not listed
            // in this instance.
            Geographic2DDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
            ElevationDataSources = new BindableCollection<DataSource<ElevationObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<ElevationObservation>());
            InterpolationMethodOptions = new BindableCollection<Tuple<InterpolationMethod, string>>(GeoidTransformationConfig.InterpolationMethodOptions);
            ConversionOptions = new BindableCollection<Tuple<Conversion, string>>(GeoidTransformationConfig.ConversionOptions);
            AvailableVerticalCRSs = new BindableCollection<IVerticalCrs>(Geodesy.Instance.AvailableVerticalCrs);
        }

        public string Name
        {
            get => Config.Name;
            set
            {
                if (value == Config.Name)
                    return;
                Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value == isReadOnly)
                    return;
                isReadOnly = value;
                NotifyOfPropertyChange(nameof(IsReadOnly));
                // IsEnabled is derived from isReadOnly, so its change is raised here too.
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        public bool IsEnabled => !isReadOnly;

        public GeoidTransformationConfig Config { get; private set; }

        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DDataSources { get; }

        public DataSource Geographic2DDataSource
        {
            get => geographic2DDataSource;
            // The view binds through the untyped DataSource. The as cast turns a value of another
            // observation type into null, which clears the selection but leaves the stored id
            // unchanged.
            set
            {
                if (ReferenceEquals(geographic2DDataSource, value))
                    return;
                geographic2DDataSource = value as DataSource<Geographic2DObservation>;
                if (geographic2DDataSource != null)
                    Config.Geographic2DDataSourceId = geographic2DDataSource.Id;

                NotifyOfPropertyChange(nameof(Geographic2DDataSource));
            }
        }

        public BindableCollection<DataSource<ElevationObservation>> ElevationDataSources { get; }

        public DataSource ElevationDataSource
        {
            get => elevationDataSource;
            set
            {
                if (ReferenceEquals(elevationDataSource, value))
                    return;
                elevationDataSource = value as DataSource<ElevationObservation>;
                if (elevationDataSource != null)
                    Config.ElevationDataSourceId = elevationDataSource.Id;

                NotifyOfPropertyChange(nameof(ElevationDataSource));
            }
        }

        public BindableCollection<Tuple<InterpolationMethod, string>> InterpolationMethodOptions { get; }
        
        public InterpolationMethod InterpolationMethod
        {
            get => Config.InterpolationMethod;
            set => Config.InterpolationMethod = value;
        }

        public BindableCollection<Tuple<Conversion, string>> ConversionOptions { get; }
        
        public Conversion Conversion
        {
            get => Config.Conversion;
            set => Config.Conversion = value;
        }

        public BindableCollection<IVerticalCrs> AvailableVerticalCRSs { get; }

        /// <summary>
        /// Only the CRS code is stored; on load the CRS is found again by matching that code in the
        /// available list.
        /// </summary>
        public IVerticalCrs VerticalCRS
        {
            get => verticalCrs;
            set
            {
                if (ReferenceEquals(verticalCrs, value))
                    return;
                verticalCrs = value;
                if (verticalCrs != null)
                    Config.OutputVerticalCrsCode = verticalCrs.CrsCode;

                NotifyOfPropertyChange(nameof(VerticalCRS));
            }
        }

        public string GeoidModelFile
        {
            get => Config.GeoidModelFile;
            set => Config.GeoidModelFile = value;
        }

        /// <summary>
        /// The path is stored relative to the process's current directory. A cancelled dialog or a
        /// file that does not exist returns an empty string.
        /// </summary>
        private string BrowseGeoidFile()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "VDatum Binary (*.bin)|*.bin|International Geoid Service (*.isg)|*.isg|XYZ (*.xyz)|*.xyz"
            };

            if (dialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(dialog.FileName) && System.IO.File.Exists(dialog.FileName))
                return FileHelpers.RelativePathTo(System.IO.Directory.GetCurrentDirectory(), dialog.FileName);

            return string.Empty;
        }

        /// <summary>
        /// The result is assigned even when empty, so cancelling the dialog clears the file name.
        /// The notification is raised here because the GeoidModelFile setter raises none.
        /// </summary>
        public void BrowseFile()
        {
            GeoidModelFile = BrowseGeoidFile();
            NotifyOfPropertyChange(nameof(GeoidModelFile));
        }

        public ICommand BrowseFileCommand => new RelayCommand(_ => { BrowseFile(); });

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        [SuppressMessage("Globalization", "CA1307:Specify StringComparison for clarity", Justification = "<Pending>")]
        private void UpdateFromModel()
        {
            Config = new GeoidTransformationConfig(calculation.Config);
            
            geographic2DDataSource = Geographic2DDataSources.FirstOrDefault(i => i.Id == Config.Geographic2DDataSourceId);
            elevationDataSource = ElevationDataSources.FirstOrDefault(i => i.Id == Config.ElevationDataSourceId);
            verticalCrs = AvailableVerticalCRSs.FirstOrDefault(i => i.CrsCode == Config.OutputVerticalCrsCode);
            Refresh();
        }

        /// <summary>
        /// True when any setting in the edited copy differs from the calculation's current config.
        /// </summary>
        public override bool HasChanges()
        {
            return !Config.Equals(calculation.Config);
        }

        public override void SaveChanges()
        {
            try
            {
                // A new copy is passed, so later edits in this dialog do not alter the saved
                // config; any exception from applying it is shown in a message box instead of
                // propagating.
                calculation.UpdateConfig(new GeoidTransformationConfig(Config));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Discards edits by copying the calculation's config again.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
