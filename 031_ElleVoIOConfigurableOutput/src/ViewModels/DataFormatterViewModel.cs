/*
 * Holds the editing state shared by the formatter view models and a factory that picks the
 * matching subclass for a model formatter. The constructor copies format, alignment and max age
 * from the model into bindable properties. Edits stay in the view model until Save writes them
 * back, and CanSave reports whether any edited value differs from the model. Subclasses add their
 * own fields by extending Save and CanSave, and each supplies SetDefaults.
 */
using System;
using System.Collections.Generic;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public abstract class DataFormatterViewModel : ViewModelBase
    {
		/// <summary>
		/// Tests the formatter against each known type in turn and wraps it in the matching view
		/// model; the first test that succeeds decides. A null formatter, or a type not listed
		/// here, fails every test and yields null, so callers must handle a null result.
		/// </summary>
		public static DataFormatterViewModel Create(IDataFormatter formatter)
        {
            if (formatter is StringFormatter stringFormatter)
            { 
                return new StringFormatterViewModel(stringFormatter);
            }

            if (formatter is LengthFormatter lengthFormatter)
            {
                return new LengthFormatterViewModel(lengthFormatter);
            }

            if (formatter is AngleFormatter angleFormatter)
            {
                return new AngleFormatterViewModel(angleFormatter);
            }

            if (formatter is Geographic2DFormatter geographic2DFormatter)
            {
                return new Geographic2DFormatterViewModel(geographic2DFormatter);
            }

            if (formatter is DateTimeFormatter dateTimeFormatter)
            {
                return new DateTimeFormatterViewModel(dateTimeFormatter);
            }

            if (formatter is SpeedFormatter speedFormatter)
            {
                return new SpeedFormatterViewModel(speedFormatter);
            }

            if (formatter is OutputDoubleFormatter outputDoubleFormatter)
            {
                return new OutputDoubleFormatterViewModel(outputDoubleFormatter);
            }

            if (formatter is LinearAccelerationFormatter linearAccelerationFormatter)
            {
                return new LinearAccelerationFormatterViewModel(linearAccelerationFormatter);
            }

            if (formatter is AngularVelocityFormatter angularVelocityFormatter)
            {
                return new AngularVelocityFormatterViewModel(angularVelocityFormatter);
            }

            if (formatter is AngularAccelerationFormatter angularAccelerationFormatter)
            {
                return new AngularAccelerationFormatterViewModel(angularAccelerationFormatter);
            }

            if (formatter is PressureFormatter pressureFormatter)
            {
                return new PressureFormatterViewModel(pressureFormatter);
            }

            if (formatter is DensityFormatter densityFormatter)
            {
                return new DensityFormatterViewModel(densityFormatter);
            }

            if (formatter is ForceFormatter forceFormatter)
            {
                return new ForceFormatterViewModel(forceFormatter);
            }

            if (formatter is OutputIntFormatter outputIntFormatter)
            {
                return new OutputIntFormatterViewModel(outputIntFormatter);
            }

            if (formatter is TimeSpanFormatter timeSpanFormatter)
            {
                return new TimeSpanFormatterViewModel(timeSpanFormatter);
            }

            if (formatter is TemperatureFormatter temperatureFormatter)
            {
                return new TemperatureFormatterViewModel(temperatureFormatter);
            }

            if (formatter is ConductivityFormatter conductivityFormatter)
            {
                return new ConductivityFormatterViewModel(conductivityFormatter);
            }

            if (formatter is BooleanFormatter booleanFormatter)
            { 
                return new BooleanFormatterViewModel(booleanFormatter);
            }

            if (formatter is MagneticFieldFormatter magneticFieldFormatter)
            {
                return new MagneticFieldFormatterViewModel(magneticFieldFormatter);
            }

	        return null;
        }

        /// <summary>
        /// Takes a snapshot of the model's values, and a null dataFormatter throws on the first
        /// member access. Format is virtual, so a subclass override such as
        /// LengthFormatterViewModel's runs during this call, before the subclass constructor body.
        /// A null formatOptions gives an empty option list.
        /// </summary>
        protected DataFormatterViewModel(DataFormatter dataFormatter, IEnumerable<string> formatOptions = null)
        {
            DataFormatter = dataFormatter;
            Format = dataFormatter.Format;
            Alignment = dataFormatter.Alignment;
            // HasAlignment starts true only when the model has an alignment value: Alignment 12
            // gives true, and null gives false.
            HasAlignment = dataFormatter.Alignment.HasValue;
            MaxAge = dataFormatter.MaxAge;
            FormatOptions = new AddRangeObservableCollection<string>(formatOptions ?? new string[0]);
        }

		#region Properties

        private DataFormatter dataFormatter;
        public DataFormatter DataFormatter
        {
            get => dataFormatter;
            protected set => dataFormatter = value;
        }

        public virtual string Name => DataFormatter.Name;

		public virtual string FullName => DataFormatter.FullName;

        /// <summary>
        /// Protected so that a subclass overriding Format can keep using the same backing field.
        /// </summary>
        protected string format;
        public virtual string Format
        {
            get => format;
            set
            {
                if (value != format)
                {
                    format = value;
                    OnPropertyChanged("Format");
                }
            }
        }

        public AddRangeObservableCollection<string> FormatOptions { get; }

        private int? alignment;
        public int? Alignment
        {
            get => alignment;
            set
            {
                if (value != alignment)
                {
                    alignment = value;
                    OnPropertyChanged("Alignment");
                    // HasAlignment is notified as well, so bindings on it re-read whenever the
                    // alignment changes.
                    OnPropertyChanged("HasAlignment");
                }
            }
	     }

        private bool hasAlignment;
        public bool HasAlignment
        {
            get => hasAlignment;
            set
            {
                if (value != hasAlignment)
                {
                    hasAlignment = value;
                    // Turning HasAlignment off drops any alignment value, while turning it on
                    // leaves Alignment as it is, null included.
                    if (!hasAlignment)
                    {
                        // Clearing through the property raises the Alignment notification, so a
                        // view bound to Alignment shows the cleared value.
                        Alignment = null;
                    }

                    OnPropertyChanged("HasAlignment");
                }
            }
	    }

        private TimeSpan? maxAge;
        public TimeSpan? MaxAge
        {
            get => maxAge;
            set
            {
                if (value != maxAge)
                {
                    maxAge = value;
                    OnPropertyChanged("MaxAge");
                }
            }
        }
		#endregion

        /// <summary>
        /// Copies the edited values onto the model. The unit-based subclasses call this before
        /// writing their unit.
        /// </summary>
        public virtual void Save()
        {
            dataFormatter.Format = Format;
            dataFormatter.Alignment = Alignment;
            dataFormatter.MaxAge = MaxAge;
        }

	    public virtual bool CanSave()
	    {
            // True when any edited value differs from the model. Nullable comparisons treat two
            // nulls as equal, so Alignment null against a model null is no change, while Alignment
            // 8 against a model null counts as one.
            return Format != dataFormatter.Format
                    || Alignment != dataFormatter.Alignment
                || MaxAge != dataFormatter.MaxAge;
	    }

	    /// <summary>
	    /// Each subclass resets its fields to its own defaults, and these still reach the model
	    /// only through Save.
	    /// </summary>
	    public abstract void SetDefaults();
    }
}
