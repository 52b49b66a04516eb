/*
 * Edits a layback table, which is a list of station and layback length pairs, via a screen that
 * shows one row view model per model entry. The two lists are kept in step: add, insert, remove
 * and import change the model list and the bound collection together, at the same position. Import
 * and export run as result coroutines that first show a file dialog. Export writes one
 * "station,layback" line per row. Which command is enabled depends on the current security level
 * and on the selection.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.LaybackConnection.Models;
using ElleVo.NavViewCore.Routes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.LaybackConnection.ViewModels
{
    class LaybackTableViewModel : Screen
    {
        readonly LaybackTable laybackTable;
        StationLaybackViewModel selected;

        public LaybackTableViewModel(LaybackTable laybackTable)
        {
            DisplayName = "Layback Table Config";
            this.laybackTable = laybackTable;
            // Rows are wrapped in view models in model order, and the first row, if any, is
            // selected.
            StationLaybacks = new BindableCollection<StationLaybackViewModel>(laybackTable.StationLaybacks.Select(i => new StationLaybackViewModel(i)));
            SelectedItem = StationLaybacks.FirstOrDefault();
        }

        public BindableCollection<StationLaybackViewModel> StationLaybacks { get; set; }

        public StationLaybackViewModel SelectedItem
        {
            get { return selected; }
            set
            {
                selected = value;
                NotifyOfPropertyChange("SelectedItem");
            }
        }
        
        ICommand importLaybackTableCommand; 
        public ICommand ImportLaybackTableCommand
        {
            get
            {
                // Each command is created on first use and then reused.
                if (importLaybackTableCommand == null)
                    importLaybackTableCommand = new DelegateResultCommand(ImportLaybackTable, CanImportLaybackTable);
                return importLaybackTableCommand;
            }
        }

        /// <summary>
        /// Only a supervisor may import, because importing replaces the whole table.
        /// </summary>
        bool CanImportLaybackTable()
        {
            return Security.IsSupervisor;
        }

        IEnumerable<IResult> ImportLaybackTable()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Select Lay Table Input File";
            ofd.Filter = "Lay table files (*.*)|*.*";
            // Each yield hands control back until the dialog closes, and later until the async
            // load finishes, so the steps after it run in order.
            yield return Show.CommonDialog(ofd);

            GenericLayTableImporter importer = new GenericLayTableImporter();
            var task = importer.LoadLayTableAsync(ofd.FileName);
            yield return task.AsResult();

            // The old entries are cleared, the imported list takes their place, and the bound rows
            // are rebuilt from it, so both lists hold the imported data.
            laybackTable.StationLaybacks.Clear();
            laybackTable.StationLaybacks = task.Result.ToList();

            StationLaybacks.Clear();
            StationLaybacks.AddRange(laybackTable.StationLaybacks.Select(i => new StationLaybackViewModel(i)));
        }

        ICommand exportLaybackTableCommand;
        public ICommand ExportLaybackTableCommand
        {
            get
            {
                if (exportLaybackTableCommand == null)
                    exportLaybackTableCommand = new DelegateResultCommand(ExportLaybackTable, CanExportLaybackTable);
                return exportLaybackTableCommand;
            }
        }

        bool CanExportLaybackTable()
        {
            // Export needs at least one row and a user level of access.
            return StationLaybacks.Any() && Security.IsUser;
        }

        IEnumerable<IResult> ExportLaybackTable()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Select Lay Table Output File";
            sfd.Filter = "Lay table files (*.*)|*.*";
            sfd.DefaultExt = ".csv";
            yield return Show.CommonDialog(sfd);

            using (StreamWriter writer = new StreamWriter(sfd.FileName))
            {
                foreach(StationLaybackViewModel item in StationLaybacks)
                {
                    // Each line holds the station value, a comma, then the layback value, both as
                    // Projected2DValue, e.g. "120,35".
                    writer.WriteLine($"{item.Station.Projected2DValue},{item.Layback.Projected2DValue}");
                }
            }
        }

        RelayCommand addCommand;
        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                    addCommand = new RelayCommand(param => Add(), param => CanAdd());
                return addCommand;
            }
        }

        RelayCommand insertCommand;
        public ICommand InsertCommand
        {
            get
            {
                if (insertCommand == null)
                    insertCommand = new RelayCommand(param => Insert(), param => CanInsert());
                return insertCommand;
            }
        }

        RelayCommand removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                if (removeCommand == null)
                    removeCommand = new RelayCommand(param => Remove(), param => CanRemove());
                return removeCommand;
            }
        }

        public bool CanRemove()
        {
            return Security.IsSupervisor && SelectedItem != null;
        }

        public void Remove()
        {
            if (SelectedItem != null)
            {
                // The entry is removed from both lists, and the selection then moves to the last
                // row, or to none when the table is now empty.
                this.laybackTable.StationLaybacks.Remove(SelectedItem.Model);
                this.StationLaybacks.Remove(SelectedItem);
                SelectedItem = StationLaybacks.LastOrDefault();
            }
        }

        public bool CanAdd()
        {
            return Security.IsSupervisor;
        }

        public void Add()
        {
            // The new row copies the last row's layback and sits one metre past its station, e.g.
            // a last row at 10 m gives 11 m. With no rows, the layback is
            // LaybackTable.DefaultLayback and Length.Empty is the fallback station.
            var last = StationLaybacks.LastOrDefault();
            var layback = new StationLayback
            { 
                Layback = last?.Layback ?? LaybackTable.DefaultLayback,
                Station = last?.Station + Length.FromMetres(1) ?? Length.Empty
            };
            laybackTable.StationLaybacks.Add(layback);

            StationLaybackViewModel newitem = new StationLaybackViewModel(layback);
            StationLaybacks.Add(newitem);
            SelectedItem = newitem;
        }

        public bool CanInsert()
        {
            return Security.IsSupervisor && SelectedItem != null;
        }

        protected void Insert()
        {
            // The new row is inserted at the selected row's index, so it lands before the selected
            // row. It keeps the same layback at a station one metre less, e.g. 5 m becomes 4 m.
            int index = StationLaybacks.IndexOf(SelectedItem);

            var layback = new StationLayback
            {
                Layback = SelectedItem?.Layback ?? LaybackTable.DefaultLayback,
                Station = SelectedItem?.Station - Length.FromMetres(1) ?? Length.Empty
            };
            laybackTable.StationLaybacks.Insert(index, layback);

            StationLaybackViewModel newitem = new StationLaybackViewModel(layback);
            StationLaybacks.Insert(index, newitem);
            SelectedItem = newitem;
        }
    }

    /// <summary>
    /// Wraps one StationLayback: setters write straight to the model and raise change notices, so
    /// edits in the table change the shared entry at once.
    /// </summary>
    class StationLaybackViewModel : BindableObject
    {
        private readonly StationLayback model;

        public StationLaybackViewModel(StationLayback model)
        {
            this.model = model;
        }

        public StationLayback Model
        {
            get { return model; }
        }

        public Length Station
        {
            get { return model.Station; }
            set
            {
                model.Station = value;
                NotifyOfPropertyChange("Station");
            }
        }

        public Length Layback
        {
            get { return model.Layback; }
            set
            {
                model.Layback = value;
                NotifyOfPropertyChange("Layback");
            }
        }
    }
}
