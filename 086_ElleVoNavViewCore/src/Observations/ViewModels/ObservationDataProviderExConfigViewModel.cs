/*
 * Exposes an ObservationDataProviderExConfig with one unit-typed value to an editor view. Each
 * property writes straight through to Config, and one injected converter turns both the constant
 * and the correction into text and back using the current culture. SourceType chooses whether the
 * constant field or the data source picker is visible. The picker's list comes from
 * RealTimeObservationService once, at construction.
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
    /// TValue must be a unit struct, because converter results are unboxed into it.
    /// </summary>
    public class ObservationDataProviderExConfigViewModel<TObs, TValue> : PropertyChangedBase
        where TObs : Observation
        where TValue : struct, IUnit<TValue>
    {
        /// <summary>
        /// This is the selected source object; Config records only its Id.
        /// </summary>
        private DataSource dataSource;

        public ObservationDataProviderExConfigViewModel(ObservationDataProviderExConfig<TObs, TValue> config,
                                                    IValueConverter converter)
        {
            // The converter is checked before config, so a null converter is reported first.
            ConstValueConverter = converter ?? throw new ArgumentNullException(nameof(converter));

            Config = config ?? throw new ArgumentNullException(nameof(config));

            SourceTypeOptions = new BindableCollection<Tuple<ObservationDataProviderSourceType, string>>(ObservationDataProviderSourceTypeExtensions.SourceTypes);

            // The sources of type TObs are copied once at construction.
            AvailableDataSources = new BindableCollection<DataSource<TObs>>(RealTimeObservationService.Instance.AllDataSourcesOfType<TObs>());

            // If no source has the stored Id, the picker shows DataSource<TObs>.None while Config
            // keeps the stored Id.
            dataSource = AvailableDataSources.FirstOrDefault(i => i.Id == config.DataSourceId) ?? DataSource<TObs>.None;
        }

        public ObservationDataProviderExConfig<TObs, TValue> Config { get; }

        public BindableCollection<Tuple<ObservationDataProviderSourceType, string>> SourceTypeOptions { get; }

        public ObservationDataProviderSourceType SourceType
        {
            get => Config.SourceType;
            set
            {
                // An unchanged value returns early, without notifying.
                if (Config.SourceType == value) return;
                Config.SourceType = value;

                // The visibility properties are derived from SourceType, so they must be notified
                // along with it.
                NotifyOfPropertyChange(nameof(SourceType));
                NotifyOfPropertyChange(nameof(ConstantValueVisibility));
                NotifyOfPropertyChange(nameof(DataSourceVisibility));
            }
        }

        /// <summary>
        /// Source types other than Constant and Observation hide both panels.
        /// </summary>
        public Visibility ConstantValueVisibility => Config.SourceType != ObservationDataProviderSourceType.Constant ? Visibility.Collapsed
                                                                                                                     : Visibility.Visible;
        public Visibility DataSourceVisibility => Config.SourceType != ObservationDataProviderSourceType.Observation ? Visibility.Collapsed
                                                                                                                     : Visibility.Visible;

        public IValueConverter ConstValueConverter { get; }
        public string ConstantValue
        {
            // The converter is called with a null parameter and the current culture.
            get => (string)ConstValueConverter.Convert(Config.ConstantValue, typeof(string), null, CultureInfo.CurrentCulture);
            set
            {
                // If ConvertBack returns null or a non-TValue object, the unboxing cast throws and
                // Config.ConstantValue is left unchanged.
                Config.ConstantValue = (TValue)ConstValueConverter.ConvertBack(value, typeof(TValue), null, CultureInfo.CurrentCulture);
                NotifyOfPropertyChange(nameof(ConstantValue));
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
                // A null selection stores Guid.Empty.
                Config.DataSourceId = dataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(DataSource));
            }
        }

        public double ScaleFactor
        {
            get => Config.ScaleFactor;
            // This notifies on every set, without an equality check.
            set { Config.ScaleFactor = value; NotifyOfPropertyChange(nameof(ScaleFactor)); }
        }

        public string CMinusO
        {
            // The correction shares ConstValueConverter with ConstantValue, so both are edited in
            // the same unit.
            get => (string)ConstValueConverter.Convert(Config.CMinusO, typeof(string), null, CultureInfo.CurrentCulture);
            set
            {
                // The same cast rule as for ConstantValue applies: a result that is not a boxed
                // TValue throws before Config.CMinusO is set.
                Config.CMinusO = (TValue)ConstValueConverter.ConvertBack(value, typeof(TValue), null, CultureInfo.CurrentCulture);
                NotifyOfPropertyChange(nameof(CMinusO));
            }
        }

        public string MaxAge
        {
            // This formats the age with one decimal; for example, 0.25 seconds shows as "0.3 s"
            // under standard rounding.
            get => $"{Config.MaxAge.TotalSeconds:0.0} s";
            // No notification is raised, and input that makes FromSecondsString throw leaves
            // Config.MaxAge unchanged.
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
