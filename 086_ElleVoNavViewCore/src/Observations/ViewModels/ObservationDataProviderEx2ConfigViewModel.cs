/*
 * Binds an editor view to an ObservationDataProviderEx2Config that carries two unit-typed values.
 * Every property reads from and writes straight to Config, so Config is the only store of
 * settings, apart from the selected DataSource object. The two injected converters turn each unit
 * value into text and back using the current culture. The source type chooses which panel is
 * visible: the constant values or the data source picker. The picker's list holds the sources of
 * type TObs that exist when the view model is built.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// TValue1 and TValue2 must be unit structs, because the setters unbox converter results
    /// straight into them.
    /// </summary>
    public class ObservationDataProviderEx2ConfigViewModel<TObs, TValue1, TValue2> : PropertyChangedBase
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
    {
        /// <summary>
        /// Config keeps only the source's Id, so the selected object is held here for the picker.
        /// </summary>
        private DataSource dataSource;

        public ObservationDataProviderEx2ConfigViewModel(ObservationDataProviderEx2Config<TObs, TValue1, TValue2> config,
                                                    IValueConverter converter1, IValueConverter converter2)
        {
            // The converters are checked before config, so a null converter is reported before a
            // null config.
            ConstValue1Converter = converter1 ?? throw new ArgumentNullException(nameof(converter1));
            ConstValue2Converter = converter2 ?? throw new ArgumentNullException(nameof(converter2));

            Config = config ?? throw new ArgumentNullException(nameof(config));

            SourceTypeOptions = new BindableCollection<Tuple<ObservationDataProviderSourceType, string>>(ObservationDataProviderSourceTypeExtensions.SourceTypes);

            // This is a copy taken from the RealTimeObservationService singleton at construction.
            AvailableDataSources = new BindableCollection<DataSource<TObs>>(RealTimeObservationService.Instance.AllDataSourcesOfType<TObs>());

            // If no available source has the stored Id, for example Guid.Empty, the picker shows
            // DataSource<TObs>.None. Config.DataSourceId keeps its old value until DataSource is
            // set.
            dataSource = AvailableDataSources.FirstOrDefault(i => i.Id == config.DataSourceId) ?? DataSource<TObs>.None;
        }

        public ObservationDataProviderEx2Config<TObs, TValue1, TValue2> Config { get; }

        public BindableCollection<Tuple<ObservationDataProviderSourceType, string>> SourceTypeOptions { get; }

        public ObservationDataProviderSourceType SourceType
        {
            get => Config.SourceType;
            set
            {
                // Setting the current value returns early, so no notifications are raised.
                if (Config.SourceType == value) return;
                Config.SourceType = value;

                // The two visibility properties are computed from Config.SourceType and have no
                // setters, so they are re-read only because of these notifications.
                NotifyOfPropertyChange(nameof(SourceType));
                NotifyOfPropertyChange(nameof(ConstantValueVisibility));
                NotifyOfPropertyChange(nameof(DataSourceVisibility));
            }
        }

        /// <summary>
        /// A source type other than Constant or Observation collapses both panels.
        /// </summary>
        public Visibility ConstantValueVisibility => Config.SourceType != ObservationDataProviderSourceType.Constant ? Visibility.Collapsed
                                                                                                                     : Visibility.Visible;
        public Visibility DataSourceVisibility => Config.SourceType != ObservationDataProviderSourceType.Observation ? Visibility.Collapsed
                                                                                                                     : Visibility.Visible;
        public IValueConverter ConstValue1Converter { get; }
        public IValueConverter ConstValue2Converter { get; }
        public string ConstantValue1
        {
            // The converter is called with a null parameter. ConstantValue1 and CMinusO1 share
            // this converter, so both appear in the same unit format.
            get => (string)ConstValue1Converter.Convert(Config.ConstantValue1, typeof(string), null, CultureInfo.CurrentCulture);
            set
            {
                // ConvertBack must return a boxed TValue1. Null or any other type makes the
                // unboxing cast throw before Config is assigned, so the stored value stays
                // unchanged.
                Config.ConstantValue1 = (TValue1)ConstValue1Converter.ConvertBack(value, typeof(TValue1), null, CultureInfo.CurrentCulture);
                NotifyOfPropertyChange(nameof(ConstantValue1));
            }
        }
        public string ConstantValue2
        {
            // The second value works the same way as the first but uses ConstValue2Converter and
            // TValue2.
            get => (string)ConstValue2Converter.Convert(Config.ConstantValue2, typeof(string), null, CultureInfo.CurrentCulture);
            set
            {
                Config.ConstantValue2 = (TValue2)ConstValue2Converter.ConvertBack(value, typeof(TValue2), null, CultureInfo.CurrentCulture);
                NotifyOfPropertyChange(nameof(ConstantValue2));
            }
        }


        public BindableCollection<DataSource<TObs>> AvailableDataSources { get; }

        public DataSource DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource == value) return;
                dataSource = value;
                // A null selection stores Guid.Empty in Config.
                Config.DataSourceId = dataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(DataSource));
            }
        }

        public double ScaleFactor1
        {
            get => Config.ScaleFactor1;
            // Unlike SourceType, this setter notifies even when the value has not changed.
            set { Config.ScaleFactor1 = value; NotifyOfPropertyChange(nameof(ScaleFactor1)); }
        }

        public string CMinusO1
        {
            // The correction uses ConstValue1Converter, so it is edited in the same unit as
            // ConstantValue1.
            get => (string)ConstValue1Converter.Convert(Config.CMinusO1, typeof(string), null, CultureInfo.CurrentCulture);
            set
            {
                Config.CMinusO1 = (TValue1)ConstValue1Converter.ConvertBack(value, typeof(TValue1), null, CultureInfo.CurrentCulture);
                NotifyOfPropertyChange(nameof(CMinusO1));
            }
        }

        public double ScaleFactor2
        {
            get => Config.ScaleFactor2;
            set { Config.ScaleFactor2 = value; NotifyOfPropertyChange(nameof(ScaleFactor2)); }
        }

        public string CMinusO2
        {
            get => (string)ConstValue2Converter.Convert(Config.CMinusO2, typeof(string), null, CultureInfo.CurrentCulture);
            set
            {
                Config.CMinusO2 = (TValue2)ConstValue2Converter.ConvertBack(value, typeof(TValue2), null, CultureInfo.CurrentCulture);
                NotifyOfPropertyChange(nameof(CMinusO2));
            }
        }

        public string MaxAge
        {
            // Shows one decimal and a unit suffix; for example, 12.34 seconds displays as "12.3
            // s".
            get => $"{Config.MaxAge.TotalSeconds:0.0} s";
            // No change notification is raised, and any input that makes FromSecondsString throw
            // leaves Config.MaxAge as it was.
            set
            {
                try
                {
                    Config.MaxAge = value.FromSecondsString();
                }
                catch
                {
                    /// do nothing, no need to crash here, even after updating NotifiOfPropertyChanged, 
                    /// so that the UI text box doesn't update to the old value
                }
            }
        }
    }
}
