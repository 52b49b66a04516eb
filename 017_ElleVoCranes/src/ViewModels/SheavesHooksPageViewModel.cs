/*
 * Edits the ordered list of a crane's sheaves and, for a real-time crane, the real-time hooks
 * paired with them. RevertChanges copies the model lists and builds one SheaveHookViewModel per
 * sheave. The commands add, insert, remove and reorder that working list, and every one of them
 * requires supervisor rights. HasChanges compares the working list against the copy. SaveChanges
 * saves the rows, pushes the new lists back to the models and reloads. Assigning Crane, directly
 * or through RealTimeCrane, triggers the first load.
 */
using ElleVo.Cranes.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using LocalizedStrings = ElleVo.Cranes.LocalizedResources.Strings;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;

namespace ElleVo.Cranes.ViewModels
{
    /// <summary>
    /// Configuration view-model for crane sheaves and hooks.
    /// </summary>
    class SheavesHooksPageViewModel : ElleVo.Framework.ViewModels.ConfigurationPageViewModelBase
    {
        /// <summary>
        /// Baseline copied at the last load. HasChanges compares rows against it by position and
        /// reference.
        /// </summary>
        private IList<CraneSheave> craneSheaves;
        /// <summary>
        /// An empty list when no real-time crane is being edited.
        /// </summary>
        private IList<RealtimeHook> realtimeHooks;

        private Crane crane;
        private RealTimeCrane realTimeCrane;

        /// <summary>
        /// Current row, which may be null. Insert, remove and move all act on it.
        /// </summary>
        private SheaveHookViewModel selectedSheaveHookViewModel;

        private RelayCommand addSheaveCommand;
        private RelayCommand insertSheaveCommand;
        private RelayCommand removeSheaveCommand;
        private RelayCommand moveSheaveUpCommand;
        private RelayCommand moveSheaveDownCommand;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="crane">Crane model to configure.</param>
        /// <param name="dialogButtons">Buttons to show.</param>
        public SheavesHooksPageViewModel(Crane crane, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel) : base(dialogButtons)
        {
            if (crane == null) { throw new ArgumentNullException(); }

            DisplayName = LocalizedStrings.SheavesAndHooks;
            // Must exist before Crane is assigned, because the Crane setter calls RevertChanges,
            // which resets this collection.
            SheaveHookViewModels = new AddRangeObservableCollection<SheaveHookViewModel>();

            this.Crane = crane;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="realTimeCrane">The real-time crane to configure.</param>
        /// <param name="dialogButtons">Buttons to show.</param>
        public SheavesHooksPageViewModel(RealTimeCrane realTimeCrane, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel) : base(dialogButtons)
        {
            if (realTimeCrane == null) { throw new ArgumentNullException(); }

            DisplayName = LocalizedStrings.SheavesAndHooks;
            SheaveHookViewModels = new AddRangeObservableCollection<SheaveHookViewModel>();

            // The setter also assigns Crane, which loads the rows.
            this.RealTimeCrane = realTimeCrane;
        }

        /// <summary>
        /// Model to configure.
        /// </summary>
        public Crane Crane
        {
            get { return crane; }
            protected set
            {
                // Reassigning the same instance does not reload, so unsaved edits survive.
                if (!ReferenceEquals(crane, value))
                {
                    crane = value;
                    if (crane != null)
                    {
                        RevertChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Real-time model to configure.
        /// </summary>
        public RealTimeCrane RealTimeCrane
        {
            get { return realTimeCrane; }
            protected set
            {
                if (!ReferenceEquals(realTimeCrane, value))
                {
                    realTimeCrane = value;
                    if (realTimeCrane != null)
                    {
                        // realTimeCrane is set first so that the RevertChanges triggered here sees
                        // it and loads the real-time hooks.
                        Crane = realTimeCrane.Crane;
                    }
                }
            }
        }

        /// <summary>
        /// List of SheaveHookViewModel objects.
        /// </summary>
        public AddRangeObservableCollection<SheaveHookViewModel> SheaveHookViewModels { get; private set; }

        /// <summary>
        /// The selected SheaveHookViewModel. Might be null.
        /// </summary>
        public SheaveHookViewModel SelectedSheaveHookViewModel
        {
            get { return selectedSheaveHookViewModel; }
            set
            {
                if (value != selectedSheaveHookViewModel)
                {
                    selectedSheaveHookViewModel = value;
                    NotifyOfPropertyChange("SelectedSheaveHookViewModel");
                }
            }
        }

        /// <summary>
        /// Command to add a SheaveHook to the end of the SheaveHookViewModel list.
        /// </summary>
        public ICommand AddSheaveCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return addSheaveCommand ??
                    (addSheaveCommand = new RelayCommand(param => AddSheave(), param => CanAddSheave()));
            }
        }

        /// <summary>
        /// Command to insert a SheaveHook before the selected SheaveHookViewModel.
        /// </summary>
        public ICommand InsertSheaveCommand
        {
            get
            {
                return insertSheaveCommand ??
                    (insertSheaveCommand = new RelayCommand(param => InsertSheave(), param => CanInsertSheave()));
            }
        }

        /// <summary>
        /// Command to remove the SheaveHookViewModel from the collection.
        /// </summary>
        public ICommand RemoveSheaveCommand
        {
            get
            {
                return removeSheaveCommand ??
                    (removeSheaveCommand = new RelayCommand(param => RemoveSheave(), param => CanRemoveSheave()));
            }
        }

        /// <summary>
        /// Command to move the selected SheaveHookViewModel up one position.
        /// </summary>
        public ICommand MoveSheaveUpCommand
        {
            get
            {
                return moveSheaveUpCommand ??
                    (moveSheaveUpCommand = new RelayCommand(param => MoveSheaveUp(), param => CanMoveSheaveUp()));
            }
        }

        /// <summary>
        /// Command to move the selected SheaveHookViewModel down one position.
        /// </summary>
        public ICommand MoveSheaveDownCommand
        {
            get
            {
                return moveSheaveDownCommand ??
                    (moveSheaveDownCommand = new RelayCommand(param => MoveSheaveDown(), param => CanMoveSheaveDown()));
            }
        }

        protected virtual bool CanAddSheave()
        {
            if (!Security.IsSupervisor) { return false; }
            return true;
        }

        protected void AddSheave()
        {
            // Passes whether a real-time crane is being edited.
            var sheaveHook = new SheaveHook(realTimeCrane != null);
            AddSheave(sheaveHook);
        }

        protected virtual void AddSheave(SheaveHook item)
        {
            if (item != null)
            {
                var sheaveHookViewModel = new SheaveHookViewModel(item);
                SheaveHookViewModels.Add(sheaveHookViewModel);
                // The new row becomes selected, so the next insert, remove or move acts on it.
                SelectedSheaveHookViewModel = sheaveHookViewModel;
            }
        }

        protected virtual bool CanInsertSheave()
        {
            if (!Security.IsSupervisor) { return false; }
            return true;
        }

        protected virtual void InsertSheave()
        {
            var sheaveHook = new SheaveHook(realTimeCrane != null);

            // No selection, or a selection not in the list, gives -1, and the new row is appended
            // instead.
            var index = SheaveHookViewModels.IndexOf(SelectedSheaveHookViewModel);
            if (index < 0)
            {
                AddSheave(sheaveHook);
                return;
            }
            // Inserts before the selection. With the selection at index 2, the new row takes index
            // 2 and the old one moves to 3.
            InsertSheave(index, sheaveHook);
        }

        protected virtual void InsertSheave(int index, SheaveHook item)
        {
            if (item != null)
            {
                var sheaveHookViewModel = new SheaveHookViewModel(item);
                SheaveHookViewModels.Insert(index, sheaveHookViewModel);
                SelectedSheaveHookViewModel = sheaveHookViewModel;
            }
        }

        protected virtual bool CanRemoveSheave()
        {
            return CanRemoveSheave(SelectedSheaveHookViewModel);
        }

        protected virtual bool CanRemoveSheave(SheaveHookViewModel item)
        {
            if (item == null) { return false; }
            if (!Security.IsSupervisor) { return false; }

            return true;
        }

        protected virtual void RemoveSheave()
        {
            RemoveSheave(SelectedSheaveHookViewModel);
        }

        protected virtual void RemoveSheave(SheaveHookViewModel item)
        {
            // Changes only the working list. The crane model is untouched until SaveChanges.
            SheaveHookViewModels.Remove(item);
        }

        protected virtual bool CanMoveSheaveUp()
        {
            return CanMoveSheaveUp(SelectedSheaveHookViewModel);
        }

        protected virtual bool CanMoveSheaveUp(SheaveHookViewModel item)
        {
            if (item == null) { return false; }
            if (!Security.IsSupervisor) { return false; }

            // The top row cannot move up.
            if (ReferenceEquals(item, SheaveHookViewModels.First())) { return false; }

            return true;
        }

        protected virtual void MoveSheaveUp()
        {
            MoveSheaveUp(SelectedSheaveHookViewModel);
        }

        protected virtual void MoveSheaveUp(SheaveHookViewModel item)
        {
            if (item == null) { return; }

            // Removing then reinserting one slot earlier swaps the row with the one above it:
            // index 3 goes back in at 2.
            var index = SheaveHookViewModels.IndexOf(item);
            SheaveHookViewModels.RemoveAt(index);
            index -= 1;
            SheaveHookViewModels.Insert(index, item);
        }

        protected virtual bool CanMoveSheaveDown()
        {
            return CanMoveSheaveDown(SelectedSheaveHookViewModel);
        }

        protected virtual bool CanMoveSheaveDown(SheaveHookViewModel item)
        {
            if (item == null) { return false; }
            if (!Security.IsSupervisor) { return false; }

            // The bottom row cannot move down.
            if (ReferenceEquals(item, SheaveHookViewModels.Last())) { return false; }

            return true;
        }

        protected virtual void MoveSheaveDown()
        {
            MoveSheaveDown(SelectedSheaveHookViewModel);
        }

        protected virtual void MoveSheaveDown(SheaveHookViewModel item)
        {
            if (item == null) { return; }

            // After removal the list is one shorter, so inserting at index+1 lands after the
            // former next row. Moving A in [A,B,C]: remove gives [B,C], insert at 1 gives [B,A,C].
            var index = SheaveHookViewModels.IndexOf(item);
            SheaveHookViewModels.RemoveAt(index);
            index += 1;
            SheaveHookViewModels.Insert(index, item);
        }

        public override bool HasChanges()
        {
            // A different count means a row was added or removed.
            if (SheaveHookViewModels.Count != craneSheaves.Count) { return true; }

            for (int index = 0; index < SheaveHookViewModels.Count; index++)
            {
                // Catches reordering or a new sheave at this position.
                if (!ReferenceEquals(SheaveHookViewModels[index].SheaveHook.CraneSheave, craneSheaves[index])) { return true; }

                if (realTimeCrane != null)
                {
                    // The row's hook must be the same object the load would pair with this sheave:
                    // the first real-time hook whose Hook Id matches the sheave's CraneHook Id.
                    if (!ReferenceEquals(SheaveHookViewModels[index].SheaveHook.RealtimeHook,
                        realtimeHooks.FirstOrDefault(h => h.Hook.Id == SheaveHookViewModels[index].SheaveHook.CraneSheave.CraneHook.Id))) { return true; }
                }

                // Finally the row's own field edits.
                if (SheaveHookViewModels[index].HasChanges()) { return true; }
            }

            return false;
        }

        public override void SaveChanges()
        {
            // Without changes nothing is written and nothing is reloaded.
            if (!HasChanges()) { return; }

            try
            {
                foreach (var sheaveHookViewModel in SheaveHookViewModels)
                {
                    // If the row count changed, every row is saved. Otherwise only rows with their
                    // own edits are saved, so a pure reorder saves no rows and only rewrites the
                    // order below.
                    if (sheaveHookViewModel.HasChanges() || SheaveHookViewModels.Count != craneSheaves.Count)
                    {
                        sheaveHookViewModel.SaveChanges();
                    }
                }

                // These queries are deferred and only run at ToList below, after the row saves.
                var newCraneSheaves = from i in SheaveHookViewModels select i.SheaveHook.CraneSheave;
                var newRealtimeHooks = from i in SheaveHookViewModels select i.SheaveHook.RealtimeHook;

                crane.SetCraneSheaves(newCraneSheaves.ToList());
                if (realTimeCrane != null)
                {
                    // The hook list is built in the same row order as the sheave list.
                    realTimeCrane.SetRealTimeHooks(newRealtimeHooks.ToList());
                }

                // Reloads so the baseline matches the saved model and HasChanges returns false.
                RevertChanges();
            }
            catch (Exception ex)
            {
                // Any exception from the row saves or the model setters is shown to the user. The
                // working list is kept and not reloaded.
                MessageBox.Show(ex.Message, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override void RevertChanges()
        {
            // A separate list, so the baseline keeps the loaded order while the working list is
            // edited.
            this.craneSheaves = crane.CraneBoom.CraneSheaves.ToList();
            this.realtimeHooks = realTimeCrane?.RealtimeHooks.ToList() ?? new List<RealtimeHook>();

            var list = new List<SheaveHookViewModel>();
            foreach (var craneSheave in craneSheaves)
            {
                // The paired hook is null when no real-time hook matches or no real-time crane is
                // edited.
                list.Add(new SheaveHookViewModel(new SheaveHook(craneSheave, realtimeHooks.FirstOrDefault(i => i.Hook.Id == craneSheave.CraneHook.Id))));
            }
            // Replaces the whole row list at once. SelectedSheaveHookViewModel is not changed
            // here.
            SheaveHookViewModels.Reset(list);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
        }
    }
}
