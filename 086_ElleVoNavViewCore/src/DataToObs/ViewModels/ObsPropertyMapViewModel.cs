/*
 * View models for single property-map rows. The abstract base wraps an ObsPropertyMapConfigBase
 * and offers a None entry plus the sources whose field type matches the property. It switches
 * between an observation source and a constant value. Create uses reflection to pick the closed
 * generic ObsPropertyMapViewModel<T> for the config's Type. That subclass converts the typed
 * constant to and from text, using a dedicated converter where one is registered for the type and
 * a plain ToString/cast converter otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Converters;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.NavViewCore.DataToObs.ViewModels
{
    public abstract class ObsPropertyMapViewModel : BindableObject
    {
        protected ObsPropertyMapConfigBase config;

        protected ObsPropertyMapViewModel(ObsPropertyMapConfigBase model,
            BindableCollection<IUniqueFieldType> availableSources)
        {
            config = model;
            AvailableSources = new BindableCollection<IUniqueFieldType>();
            // A NoneField entry is always first; after it come only the sources whose FieldType
            // equals the property's.
            AvailableSources.Add(new NoneField());
            AvailableSources.AddRange(availableSources.Where(s => s.FieldType == model.FieldType));
        }

        public string PropertyName => config.PropertyName;

        public FieldType FieldType => config.FieldType;

        public Guid Source
        {
            get => config.Source;
            set
            {
                config.Source = value;
                NotifyOfPropertyChange(nameof(Source));
            }
        }

        public IUniqueFieldType SourceFieldType
        {
            // Null when Source matches no listed Id, such as a source of another field type.
            get => AvailableSources.FirstOrDefault(s => s.Id == Source);
            set
            {
                // A null selection is ignored, so the stored source is kept.
                if (value != null)
                {
                    config.Source = value.Id;
                    // Only SourceFieldType is notified here; Source itself raises no change.
                    NotifyOfPropertyChange(nameof(SourceFieldType));
                }
            }
        }

        public BindableCollection<IUniqueFieldType> AvailableSources { get; set; }

        public BindableCollection<ObsPropertyMapSourceType> AvailableSourceTypes
        {
            get
            {
                // Each read builds a new collection holding Observation and Constant.
                var values = new BindableCollection<ObsPropertyMapSourceType>();
                values.Add(ObsPropertyMapSourceType.Observation);
                values.Add(ObsPropertyMapSourceType.Constant);
                return values;
            }
        }

        public ObsPropertyMapSourceType SourceType
        {
            get => config.SourceType;
            set
            {
                if (config.SourceType == value) return;
                config.SourceType = value;
                // IsConstantValue and IsObservation are derived from SourceType, so they are
                // notified along with it.
                NotifyOfPropertyChange(nameof(SourceType));
                NotifyOfPropertyChange(nameof(IsConstantValue));
                NotifyOfPropertyChange(nameof(IsObservation));
            }
        }

        public bool IsConstantValue => config.SourceType == ObsPropertyMapSourceType.Constant;

        public bool IsObservation => config.SourceType == ObsPropertyMapSourceType.Observation;

        public abstract string ConstantValue { get; set; }

        /// <summary>
        /// The config must be an ObsPropertyMapConfig&lt;T&gt; for its own Type, because the
        /// generic constructor takes that type; otherwise Activator throws.
        /// </summary>
        public static ObsPropertyMapViewModel Create(ObsPropertyMapConfigBase config,
            BindableCollection<IUniqueFieldType> availableSources) =>
            (ObsPropertyMapViewModel) Activator.CreateInstance(typeof(ObsPropertyMapViewModel<>).MakeGenericType(config.Type),
                config, availableSources);

    }

    /// <summary>
    /// Fallback converter: it shows the value with ToString and converts back only by casting the
    /// incoming object to T, with no parsing.
    /// </summary>
    internal class GenericValueConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (T)value;
    }

    public class ObsPropertyMapViewModel<T> : ObsPropertyMapViewModel
    {

        public ObsPropertyMapViewModel(ObsPropertyMapConfig<T> model, BindableCollection<IUniqueFieldType> availableSources)
            : base(model, availableSources)
        {
            // Looks up a converter by the config's Type; types with no entry get the generic
            // fallback.
            if (Converters.TryGetValue(model.Type, out var converter))
            {
                ConstValueConverter = converter;
            }
            else
            {
                ConstValueConverter = new GenericValueConverter<T>();
            }
        }

        /// <summary>
        /// A new dictionary is built on each access; its keys are the unit, date and time types
        /// that have dedicated string converters.
        /// </summary>
        private static Dictionary<Type, IValueConverter> Converters => new Dictionary<Type, IValueConverter>
        {
            {typeof(Length), new LengthStringConverter()},
            {typeof(Angle), new AngleStringConverter()},
            {typeof(Latitude), new LatitudeStringConverter()},
            {typeof(Longitude), new LongitudeStringConverter()},
            {typeof(Force), new ForceStringConverter()},
            {typeof(Pressure), new PressureStringConverter()},
            {typeof(DateTime), new DateTimeToSelectedKindConverter()},
            {typeof(TimeSpan), new TimeSpanAgeConverter()},
            {typeof(AngularAcceleration), new AngularAccelerationStringConverter()},
            {typeof(AngularVelocity), new AngularVelocityStringConverter()},
            {typeof(Speed), new SpeedStringConverter()},
            {typeof(LinearAcceleration), new LinearAccelerationStringConverter()},
            {typeof(Area), new AreaStringConverter()},
            {typeof(Temperature), new TemperatureStringConverter()},
        };
        public IValueConverter ConstValueConverter { get;  }

        /// <summary>
        /// Typed view of config; the constructor accepts only ObsPropertyMapConfig&lt;T&gt;, so the
        /// cast holds.
        /// </summary>
        private ObsPropertyMapConfig<T> model => (ObsPropertyMapConfig<T>) config;

        public override string ConstantValue
        {
            // Both directions pass CultureInfo.CurrentCulture to the converter.
            get => (string) ConstValueConverter.Convert(model.ConstantValue, typeof(string), null, CultureInfo.CurrentCulture);
            set
            {
                // If the conversion or the cast to T throws, the stored constant stays as it was
                // and no notification is raised.
                try
                {
                    model.ConstantValue = (T) ConstValueConverter.ConvertBack(value, typeof(T), null,
                        CultureInfo.CurrentCulture);
                    NotifyOfPropertyChange(nameof(ConstantValue));
                }
                catch (Exception)
                {
                    // nothing better to do.
                }
            }
        }
    }
}
