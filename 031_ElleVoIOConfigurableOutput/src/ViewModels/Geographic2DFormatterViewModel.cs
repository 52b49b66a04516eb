using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.Geodetics;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Converters;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class Geographic2DFormatterViewModel : DataFormatterViewModel
    {
        private IHorizontalCrs horizontalCrs;
        private bool useWorkingCrs;

        public Geographic2DFormatterViewModel(Geographic2DFormatter dataFormatter)
            : base(dataFormatter, new string[]{})
        {
            HorizontalCrs = dataFormatter.HorizontalCrs;
            UseWorkingCrs = dataFormatter.UseWorkingCrs;

            // Items must exist before ValidateItems runs, because ValidateItems appends to it.
            Items = new ObservableCollection<FormattableItem>();
            ValidateItems(dataFormatter.OutputItems);
        }
        public ObservableCollection<FormattableItem> Items { get; protected set; }

        public FormattableItem SelectedItem { get; set; }

        private Geographic2DFormatter Geographic2DFormatter => DataFormatter as Geographic2DFormatter;

		#region Properties
		public bool UseWorkingCrs
        {
            get => useWorkingCrs;
            set
            {
                // Assigns and notifies on every set, even when the value is unchanged.
                useWorkingCrs = value;
                RaisePropertyChanged("UseWorkingCrs");
            }
        }

        /// <summary>
        /// The choices are read from the shared Geodesy instance on each access.
        /// </summary>
        public IEnumerable<IHorizontalCrs> AvailableCRSs => Geodesy.Instance.HorizontalSystems;
        public IHorizontalCrs HorizontalCrs
        {
            get => horizontalCrs;
            set
            {
                if (value != horizontalCrs)
                {
                    horizontalCrs = value;
                    OnPropertyChanged("HorizontalCrs");
                }
            }
        }

        private RelayCommand moveUpCommand;

        public ICommand MoveUpCommand
        {
            get
            {
                if (moveUpCommand == null)
                {
                    // Created once on first read and then reused; the second lambda supplies the
                    // can-execute test from CanMoveUp.
                    moveUpCommand = new RelayCommand(param => this.MoveUp(), param => CanMoveUp);
                }

                return moveUpCommand;
            }
        }

        private void MoveUp()
        {
            // Nothing moves when there is no selection, when the selection is already first (index
            // 0), or when it is absent from the list (IndexOf gives -1).
            if (SelectedItem == null) return;
	        var index = Items.IndexOf(SelectedItem);
	        if (index <= 0) return;
	        Items.Move(index, index - 1);
        }

        /// <summary>
        /// For three items with the second selected, IndexOf gives 1, so moving up is allowed;
        /// selecting the first gives 0 and disables it.
        /// </summary>
        private bool CanMoveUp => (SelectedItem != null) && (Items.IndexOf(SelectedItem) != 0);

	    private RelayCommand moveDownCommand;

        public ICommand MoveDownCommand
        {
            get
            {
                if (moveDownCommand == null)
                {
                    moveDownCommand = new RelayCommand(param => MoveDown(), param => CanMoveDown);
                }

                return moveDownCommand;
            }
        }

        private void MoveDown()
        {
            if (SelectedItem == null) return;
	        var index = Items.IndexOf(SelectedItem);
	        // Stops at the last position: with four items, index 3 equals Count - 1, so nothing
	        // moves.
	        if (index >= (Items.Count - 1)) return;
	        Items.Move(index, index + 1);
        }

        private bool CanMoveDown => (SelectedItem != null) && !(Items.IndexOf(SelectedItem) == Items.Count - 1);

	    #endregion

        public override void Save()
        {
            base.Save();
            Geographic2DFormatter.HorizontalCrs = HorizontalCrs;
            Geographic2DFormatter.UseWorkingCrs = UseWorkingCrs;
            // Only ticked items are kept, in the order the move commands left them. Unticked
            // entries are dropped from the model, and ValidateItems adds them back switched off
            // the next time a view model is built.
            var outputItems = Items.Where(i => i.Output);

            Geographic2DFormatter.OutputItems = outputItems.ToList();
        }

        public override void SetDefaults()
        {
            // Resets only the format, the working CRS flag and the alignment; HorizontalCrs and
            // the item list keep their edits.
            Format = "idd mm.mmmm";
            UseWorkingCrs = true;
            Alignment = null;
        }

        /// <summary>
        /// Adds the saved items in their stored order, then checks the four coordinate types one by
        /// one. For a type that is present, only its first entry gets its header and option list
        /// refreshed. A missing type is appended with Output off and a default format. Latitude and
        /// longitude get the geographic options, and northing and easting get the projected ones.
        /// For example, saved items [Easting] become [Easting, Latitude, Longitude, Northing], and
        /// a null list yields all four in that order.
        /// </summary>
        private void ValidateItems(IList<FormattableItem> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }

            // Latitude
            var found = Items.FirstOrDefault(i => (i.Type == OutputItem.Latitude));
            if (found != null)
            {
                found.FormatOptions = Geographic2DFormatter.GeographicFormatOptions;
                found.HeaderName = "Latitude";
            }
            else
            {
                Items.Add(new FormattableItem()
                {
                    HeaderName = "Latitude",
                    Output = false,
                    Type = OutputItem.Latitude,
                    Alignment = null,
                    Format = "idd mm.mmmm",
                    FormatOptions = Geographic2DFormatter.GeographicFormatOptions
                });
            }

            // Longitude
            found = Items.FirstOrDefault(i => (i.Type == OutputItem.Longitude));
            if (found != null)
            {
                found.FormatOptions = Geographic2DFormatter.GeographicFormatOptions;
                found.HeaderName = "Longitude";
            }
            else
            {
                Items.Add(new FormattableItem()
                {
                    Type = OutputItem.Longitude,
                    HeaderName = "Longitude",
                    Output = false,
                    Alignment = null,
                    Format = "iddd mm.mmmm",
                    FormatOptions = Geographic2DFormatter.GeographicFormatOptions
                });
            }

            // Northing
            found = Items.FirstOrDefault(i => (i.Type == OutputItem.Northing));
            if (found != null)
            {
                found.FormatOptions = Geographic2DFormatter.ProjectedFormatOptions;
                found.HeaderName = "Northing";
            }
            else
            {
                Items.Add(new FormattableItem()
                {
                    Type = OutputItem.Northing,
                    HeaderName = "Northing",
                    Output = false,
                    Alignment = null,
                    Format = "N 0.00 u",
                    FormatOptions = Geographic2DFormatter.ProjectedFormatOptions
                });
            }

            // Easting
            found = Items.FirstOrDefault(i => (i.Type == OutputItem.Easting));
            if (found != null)
            {
                found.FormatOptions = Geographic2DFormatter.ProjectedFormatOptions;
                found.HeaderName = "Easting";
            }
            else
            {
                Items.Add(new FormattableItem()
                {
                    Type = OutputItem.Easting,
                    HeaderName = "Easting",
                    Output = false,
                    Alignment = null,
                    Format = "E 0.00 u",
                    FormatOptions = Geographic2DFormatter.ProjectedFormatOptions
                });
            }
        }
    }
}
