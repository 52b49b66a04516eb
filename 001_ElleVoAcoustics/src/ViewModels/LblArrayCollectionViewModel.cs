/*
 * Backs a view for editing LBL arrays. The constructor finds the AcousticsModule among the modules
 * registered with IoC and copies its arrays into a bindable list. Add and Remove change that list
 * and pass the same item on to the module when one was found. The selection decides whether the
 * remove command can run, and Dispose clears only the local list, never the module's arrays.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Commands;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    /// <summary>
    /// Edits the module's LBL arrays: the list read from the beacon database, with add and remove
    /// handed on to the module.
    /// </summary>
    public class LblArrayCollectionViewModel : PropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Null when no AcousticsModule is registered; every later use is null-guarded, so the view
        /// model then works on its local list alone.
        /// </summary>
        private readonly AcousticsModule module;
        private LblArray selectedLblArray;
        private ICommand addCommand, removeCommand;

        public LblArrayCollectionViewModel()
        {
            // FirstOrDefault takes the first AcousticsModule if several are registered and yields
            // null if there is none.
            module = IoC.GetAll<IModule>().OfType<AcousticsModule>().FirstOrDefault();
            LblArrays = new BindableCollection<LblArray>();

            try
            {
                if (module != null)
                    LblArrays.AddRange(module.LblArrays);
            }
            catch (Exception)
            {
                // No beacon database: the list starts empty.
            }
        }

        public BindableCollection<LblArray> LblArrays { get; private set; }

        public LblArray SelectedLblArray
        {
            get { return selectedLblArray; }
            set
            {
                selectedLblArray = value;
                NotifyOfPropertyChange(() => SelectedLblArray);
            }
        }

        /// <summary>
        /// Both commands are created on first access and then reused, so bindings always see the
        /// same instance.
        /// </summary>
        public ICommand AddCommand => addCommand ?? (addCommand = new RelayCommand(param => Add()));

        /// <summary>
        /// The second lambda is the can-execute check, so the remove command is disabled while
        /// nothing is selected.
        /// </summary>
        public ICommand RemoveCommand => removeCommand ?? (removeCommand = new RelayCommand(param => Remove(), param => SelectedLblArray != null));

        public void Add()
        {
            // The default name counts from the current list size: with 2 arrays listed, the new
            // one is named "LBL Array 3".
            var item = new LblArray { Name = "LBL Array " + (LblArrays.Count + 1) };
            LblArrays.Add(item);
            module?.AddLblArray(item);
            // Selecting the new item makes it current and enables the remove command at once.
            SelectedLblArray = item;
        }

        public void Remove()
        {
            var item = SelectedLblArray;
            if (item == null)
                return;

            LblArrays.Remove(item);
            module?.RemoveLblArray(item);
        }

        public void Dispose()
        {
            LblArrays.Clear();
        }
    }
}
