/*
 * Lets the user edit the set of workspaces held by the injected workspace manager, working on a
 * separate list of WorkspaceInfoViewModel wrappers that Initialize builds from the manager. Add
 * and remove commands change only that local list, and nothing reaches the manager until
 * SaveChanges syncs it by Id; RevertChanges throws the edits away by rebuilding the list. Save and
 * Load write or read an archive through the manager, and a load is followed by a rebuild so the
 * list shows what was loaded.
 */
using Caliburn.Micro;
using ElleVo.AppCore.Modules.Shell.Workspaces;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    [Export(typeof(ManageWorkspacesViewModel))]
    internal sealed class ManageWorkspacesViewModel : SaveableWindow
    {
        /// <summary>
        /// Upper bound on workspace count, and also the top of the id range 1 to MaxWorkspaces that
        /// new ids are drawn from.
        /// </summary>
        private const int MaxWorkspaces = 10;

        private readonly IWorkspaceManager workspaceManager;
        public ManageWorkspacesViewModel(IWorkspaceManager workspaceManager)
            : base(DialogButtons.Close)
        {
            this.workspaceManager = workspaceManager;
            this.DisplayName = "Workspaces";

            // Must run after workspaceManager is set, since Initialize reads its workspaces.
            Initialize();
        }

        public ObservableCollection<WorkspaceInfoViewModel> Workspaces { get; private set;}

        private WorkspaceInfoViewModel selectedWorkspace;
        public WorkspaceInfoViewModel SelectedWorkspace
        {
            get { return selectedWorkspace; }
            set
            {
                if (value == selectedWorkspace)
                    return;

                selectedWorkspace = value;
                NotifyOfPropertyChange(() => SelectedWorkspace);
            }
        }
        void Initialize()
        {
            // A new collection replaces the old one on each call, so the view must be told that
            // Workspaces itself changed.
            Workspaces = new ObservableCollection<WorkspaceInfoViewModel>();
            foreach (var workspace in workspaceManager.Workspaces)
            {
                var wsInfo = new WorkspaceInfoViewModel(workspace);
                Workspaces.Add(wsInfo);
            }

            // Selects the first workspace, or null when the manager has none, which keeps the
            // remove command disabled.
            SelectedWorkspace = Workspaces.Count > 0 ? Workspaces[0] : null;
            NotifyOfPropertyChange(() => Workspaces);
        }

        #region AddWorkspaceCommand

        private RelayCommand addWorkspaceCommand;
        public System.Windows.Input.ICommand AddWorkspaceCommand
        {
            get
            {
                // Each command is built on first access and then reused.
                return addWorkspaceCommand ?? (addWorkspaceCommand = new RelayCommand(
                    param => AddWorkspace(param),
                    param => CanAddWorkspace(param)));
            }
        }

        private void AddWorkspace(object obj)
        {
            int id;
            // Ids already used by the local list, including workspaces added but not yet saved.
            var existingNumbers = from ws in Workspaces
                                  select ws.Id;

            // Takes the lowest free id in 1 to MaxWorkspaces; with ids 1, 2 and 4 present, the
            // first free id is 3.
            var query = Enumerable.Range(1, MaxWorkspaces)
                .Except(existingNumbers);

            if (query.Any())
            {
                id = query.First();
            }
            else
            {
                // Reached only if all ten ids are taken; the command's CanAddWorkspace check
                // normally prevents this.
                id = -1;
                MessageBox.Show("Maximum number of workspaces have been created.");
                return;
            }

            Workspaces.Add(new WorkspaceInfoViewModel(new WorkspaceViewModel(id)));
            // Selects the new entry so the user can edit it right away.
            SelectedWorkspace = Workspaces.Last();
        }

        private bool CanAddWorkspace(object o)
        {
            return Security.IsAdministrator && Workspaces.Count < MaxWorkspaces;
        }
        #endregion

        #region RemoveWorkspaceCommand

        private RelayCommand removeWorkspaceCommand;
        public System.Windows.Input.ICommand RemoveWorkspaceCommand
        {
            get
            {
                return removeWorkspaceCommand ?? (removeWorkspaceCommand = new RelayCommand(
                    param => RemoveWorkspace(param),
                    param => CanRemoveAddWorkspace(param)));
            }
        }

        private void RemoveWorkspace(object obj)
        {
            if (SelectedWorkspace == null)
                return;

            var index = Workspaces.IndexOf(SelectedWorkspace);

            Workspaces.Remove(SelectedWorkspace);

            // Keeps the selection at the same position, or moves it to the new last item; removing
            // index 2 of 3 items leaves 2 items, so index drops to 1.
            while (index >= Workspaces.Count)
                index--;

            SelectedWorkspace = Workspaces[index];
        }

        private bool CanRemoveAddWorkspace(object obj)
        {
            // Requires an administrator, a selected workspace that is not active, and at least two
            // workspaces, so one always remains after removal and the index above stays valid.
            return SelectedWorkspace != null && !SelectedWorkspace.IsActive && Security.IsAdministrator && Workspaces.Count > 1;
        }
        #endregion

        #region SaveCommand

        private RelayCommand saveCommand;
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new RelayCommand(
                    param => { Save(); },
                    param => { return CanSave(); }
                ));
            }
        }

        private void Save()
        {
            // The user can cancel the dialog, which gives an empty path and skips the save.
            string path = FileHelpers.GetSaveFileName(WorkspaceManager.ArchiveFileFilter);

            if (!string.IsNullOrEmpty(path))
            {
                workspaceManager.SaveToArchive(path);
            }
        }

        public bool CanSave()
        {
            // Saving is enabled only when there are no pending edits, because the archive is
            // written by the manager and not from this list.
            return !HasChanges();
        }
        #endregion

        #region LoadCommand

        private RelayCommand loadCommand;
        public System.Windows.Input.ICommand LoadCommand
        {
            get
            {
                return loadCommand ?? (loadCommand = new RelayCommand(
                    param => { Load(); },
                    param => { return CanLoad(); }
                ));
            }
        }

        private void Load()
        {
            try
            {
                string path = FileHelpers.GetOpenFileName(WorkspaceManager.ArchiveFileFilter);

                if (!string.IsNullOrEmpty(path))
                {
                    workspaceManager.LoadFromArchive(path);
                    // Rebuilds the local list from the manager after loading; any failure in
                    // picking the file or loading it is shown as a message instead of being
                    // thrown.
                    RevertChanges(); // re-initialize the list of WorkspaceViewModels
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        public bool CanLoad()
        {
            return Security.IsSupervisor;
        }
        #endregion

        public override bool HasChanges()
        {
            // A different count means workspaces were added or removed locally.
            if (workspaceManager.Workspaces.Count() != Workspaces.Count)
                return true;

            if (Workspaces.Any(ws => ws.HasChanges()))
                return true;

            return false;
        }

        /// <summary>
        /// Applies the Workspace Settings to the overall application
        /// </summary>
        public override void SaveChanges()
        {
            // Order matters: item edits are saved first, then manager workspaces whose Id is no
            // longer in the list are removed, and then list entries with no matching Id are added
            // to the manager.
            if (HasChanges())
            {
                // Save any changes
                foreach (var ws in Workspaces.Where(ws => ws.HasChanges()))
                {
                    ws.SaveChanges();
                }

                // Iterates over an array copy because RemoveWorkspace changes the manager's
                // collection during the loop.
                var workspacesCopy = workspaceManager.Workspaces.ToArray();

                // Remove any invalid workspaces
                foreach (var ws in workspacesCopy)
                {
                    if (!Workspaces.Any(i => i.Id == ws.Id))
                        workspaceManager.RemoveWorkspace(ws);
                }

                // Add any new workspaces
                foreach (var ws in Workspaces)
                {
                    if (!workspaceManager.Workspaces.Any(i => i.Id == ws.Id))
                        workspaceManager.AddWorkspace(ws.WorkspaceViewModel);
                }
            }
        }

        /// <summary>
        /// Reverts any unsaved set of workspaces
        /// </summary>
        public override void RevertChanges()
        {
            Initialize();
        }
    }
}
