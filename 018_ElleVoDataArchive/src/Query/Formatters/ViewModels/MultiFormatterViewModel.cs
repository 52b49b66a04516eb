/*
 * Edits a formatter that outputs several items. Items holds one FormattableItemViewModel per entry
 * of the formatter's OutputItems, built by RevertChanges; the user can edit entries and reorder
 * them with the move commands. Reordering sets listChanged, and SaveChanges then saves each edited
 * item, copies the new order back into OutputItems and notifies listeners. The summary properties
 * UnitName, Header, Format and Tag are rebuilt from the items marked for output. The statistics
 * option is held in statOption until saved.
 */
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.DataArchive.Query.Formatters.ViewModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.ViewModels;
using System;
using System.Text;
using System.Timers;
using System.Windows.Input;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels
{
    internal class MultiFormatterViewModel<T,T1> : FormatterViewModel
      where T : Observation
      where T1 : BaseObs {
        /// <summary>
        /// Set by the move methods and cleared by SaveChanges and RevertChanges; edits inside an
        /// item are tracked by that item, not here.
        /// </summary>
        protected bool listChanged;

        /// <summary>
        /// Created on first access; the working copy of the formatter's items, which SaveChanges
        /// writes back.
        /// </summary>
        private ObservableCollection<FormattableItemViewModel> items;

        public MultiFormatterViewModel(MultiFormatter<T, T1> formatter)
          : base(formatter, DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
        {
            // RevertChanges is virtual, so a subclass override runs here, before the subclass
            // constructor body.
            IsSingleFormatter = false;
            DisplayName = formatter.DisplayName;
            RevertChanges();
        }

        private MultiFormatter<T, T1> MultiFormatter
        {
            get { return Formatter as MultiFormatter<T, T1>; }
        }

        public ObservableCollection<FormattableItemViewModel> Items
        {
            get
            {
                if(items == null)
                {
                    items = new ObservableCollection<FormattableItemViewModel>();
                }
                return items;
            }
        }

        /// <summary>
        /// Target of MoveUp and MoveDown; a plain auto-property that raises no change notice.
        /// </summary>
        public FormattableItemViewModel SelectedItem { get; set; }

        public override string UnitName
        {
            get
            {
                return ItemsToUnits(Items);
            }
        }

        public override string Header
        {
            get
            {
                // Built from the items on every read, so a value passed to the setter is stored in
                // base.Header but is not returned by this getter.
                return ItemsToheader(Items);
            }
            set
            {
                base.Header = value;
            }
        }

        public override string Format
        {
            get
            {
                return ItemsToFormat(Items);
            }
            set
            {
                // No way to set all selected columns of each item without user selecting them.
            }
        }
  
        public override string Tag
        {
            get
            {
                return ItemsToTag(Items);
            }
            set
            {
                base.Header = value;
            }
        }

        /// <summary>
        /// Example: items with units m (Output), s (not Output) and deg (Output) give m and deg on
        /// separate lines, and Trim drops the trailing newline. An empty list gives "--", but a
        /// non-empty list with no output items gives an empty string.
        /// </summary>
        private static string ItemsToUnits(IEnumerable<FormattableItemViewModel> items)
        {
            if (!items.Any())
            {
                return "--";
            }
            var sb = new StringBuilder();
            foreach (var fmt in items)
            {
                if (fmt.Output)
                    sb.AppendLine(fmt.UnitName);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Same scheme as ItemsToUnits, using each output item's Name.
        /// </summary>
        private static string ItemsToheader(IEnumerable<FormattableItemViewModel> items)
        {
            if (!items.Any())
            {
                return "--";
            }
            var sb = new StringBuilder();
            foreach (var fmt in items)
            {
                if (fmt.Output)
                    sb.AppendLine(fmt.Name);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Same scheme as ItemsToUnits, using each output item's Format.
        /// </summary>
        private static string ItemsToFormat(IEnumerable<FormattableItemViewModel> items)
        {
            if (!items.Any())
            {
                return "--";
            }
            var sb = new StringBuilder();
            foreach (var fmt in items)
            {
                if (fmt.Output)
                    sb.AppendLine(fmt.Format);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Same scheme as ItemsToUnits, using each output item's Tag.
        /// </summary>
        private static string ItemsToTag(IEnumerable<FormattableItemViewModel> items)
        {
            if (!items.Any())
            {
                return "--";
            }
            var sb = new StringBuilder();
            foreach (var fmt in items)
            {
                if (fmt.Output)
                    sb.AppendLine(fmt.Tag);
            }
            return sb.ToString().Trim();
        }

        private ICommand moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (moveUpCommand == null)
                {
                    // Built once and cached, so bindings share one instance; CanMoveUp serves as
                    // the can-execute test.
                    moveUpCommand = new RelayCommand((param) => MoveUp(), (param) => CanMoveUp);
                }

                return moveUpCommand;
            }
        }

        protected void MoveUp()
        {
            if (SelectedItem != null)
            {
                // IndexOf gives -1 for an item not in the list, which fails index > 0, so nothing
                // moves.
                var index = Items.IndexOf(SelectedItem);
                if (index > 0)
                {
                    Items.Move(index, index - 1);
                }
                // Set whenever an item is selected, even the first item that did not move, so
                // HasChanges then reports true.
                listChanged = true;
            }
        }

        protected bool CanMoveUp
        {
            get
            {
                // False for the first item, true for any other selected item.
                return (SelectedItem != null && Items.IndexOf(SelectedItem) != 0);
            }
        }

        private ICommand moveDownCommand;

        public ICommand MoveDownCommand
        {
            get
            {
                if (moveDownCommand == null)
                {
                    moveDownCommand = new RelayCommand((param) => MoveDown(), (param) => CanMoveDown);
                }

                return moveDownCommand;
            }
        }

        protected void MoveDown()
        {
            if (SelectedItem != null)
            {
                var index = Items.IndexOf(SelectedItem);
                // At the last index nothing moves, but listChanged is still set below.
                if (index < Items.Count - 1)
                {
                    Items.Move(index, index + 1);
                }
                listChanged = true;
            }
        }

        protected bool CanMoveDown
        {
            get
            {
                return (SelectedItem != null && Items.IndexOf(SelectedItem) != Items.Count - 1);
            }
        }

        public override void SaveChanges()
        {
            // The pending stat option is written unconditionally; items are saved only when they
            // report changes.
            MultiFormatter.StatOption = statOption;
            foreach (var f in Items)
            {
                if (f.HasChanges())
                    f.SaveChanges();
            }

            // OutputItems is cleared and refilled with each item's Model in the displayed order,
            // but only after a reorder.
            if (listChanged)
            {
                MultiFormatter.OutputItems.Clear();
                foreach (var item in Items)
                {
                    MultiFormatter.OutputItems.Add(item.Model);
                }
            }
            listChanged = false;
            // The summary properties are computed from Items, so they are re-announced after
            // saving; NotifyFormatterChanged runs last.
            NotifyOfPropertyChange("Format");
            NotifyOfPropertyChange("Header");
            NotifyOfPropertyChange("UnitName");
            
            NotifyFormatterChanged();
        }

        public override bool HasChanges()
        {
            // Checks the stat option, then each item, then reordering; the first difference
            // returns true.
            if (statOption != MultiFormatter.StatOption)
            {
                return true;
            }

            foreach (var f in Items)
            {
                if (f.HasChanges())
                    return true;
            }

            if (listChanged)
            {
                return true;
            }
            return false;
        }

        public override void RevertChanges()
        {
            // Discards the working list, including its order and item view models, and rebuilds
            // one view model per OutputItems entry through FormattableItemViewModelFactory.
            Items.Clear();
            foreach (var fi in MultiFormatter.OutputItems)
            {
                Items.Add(FormattableItemViewModelFactory.Create(fi));
            }
            listChanged = false;

            // statOption is reloaded from the formatter before Refresh is called.
            if (statOption != MultiFormatter.StatOption)
            {
                statOption = MultiFormatter.StatOption;
            }
            
            Refresh();
        }

    }
}
