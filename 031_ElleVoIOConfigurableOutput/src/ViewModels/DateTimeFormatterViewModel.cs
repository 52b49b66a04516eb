/*
 * Edits a date-time formatter, adding DateTimeKind to the base fields. Save writes every field
 * itself instead of calling the base Save.
 */
using System;
using System.Collections.Generic;
using ElleVo.IO.ConfigurableOutput.Models;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class DateTimeFormatterViewModel : DataFormatterViewModel
    {
        /// <summary>
        /// Passes an empty list, so the inherited option collection stays empty; the formatter's
        /// own options are exposed by the FormatOptions property below.
        /// </summary>
        public DateTimeFormatterViewModel(DateTimeFormatter dataFormatter)
            : base(dataFormatter, new List<string>())
        {
	        DateTimeKind = dataFormatter.DateTimeKind;
        }

        private DateTimeFormatter DateTimeFormatter => DataFormatter as DateTimeFormatter;

		#region Properties
		/// <summary>
		/// Hides the base FormatOptions collection, so code holding this object as a
		/// DataFormatterViewModel sees the empty base collection instead.
		/// </summary>
		public IEnumerable<Tuple<string, string>> FormatOptions => DateTimeFormatter.FormatOptions;

	    private DateTimeKind dateTimeKind;
	    public DateTimeKind DateTimeKind
	    {
	        get => dateTimeKind;
	        set
	        {
	            if (value != dateTimeKind)
	            {
	                dateTimeKind = value;
	                OnPropertyChanged("DateTimeKind");
	            }
	        }
	    }

		public IEnumerable<Tuple<DateTimeKind, string>> DateTimeKindOptions
		{
            get
            {
                // Each enumeration yields new tuples in the order UTC, Local, Unspecified.
                yield return new Tuple<DateTimeKind, string>(DateTimeKind.Utc, "UTC");
                yield return new Tuple<DateTimeKind, string>(DateTimeKind.Local, "Local");
                yield return new Tuple<DateTimeKind, string>(DateTimeKind.Unspecified, "Unspecified");
            }
        }

		#endregion

		public override void Save()
        {
            DataFormatter.Format = Format;
            DataFormatter.Alignment = Alignment;
            DataFormatter.MaxAge = MaxAge;

            // CanSave is not overridden here, so a change to DateTimeKind alone leaves CanSave
            // false.
            DateTimeFormatter.DateTimeKind = DateTimeKind;
        }

	    public override void SetDefaults()
	    {
	        Format = DateTimeFormatter.DefaultFormat;
	        Alignment = null;
	        DateTimeKind = DateTimeKind.Utc;
	    }
    }
}
