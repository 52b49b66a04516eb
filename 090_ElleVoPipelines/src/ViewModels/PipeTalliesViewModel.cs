/*
 * Shows the tally service's pipe tallies as a list of per-tally view models for a dialog built
 * with the given buttons, and keeps that list in step with the service. The constructor wraps each
 * tally the service already holds. Add, Import and Remove call the service first and then change
 * the visible list. HasChanges, SaveChanges and RevertChanges loop over the list and pass the call
 * to each tally view model, so pending edits stay in those child view models until the dialog
 * saves or reverts them. Adding and removing need supervisor rights and are driven through the
 * add/remove buttons view model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Collections;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Maps.ViewModels;
using ElleVo.Pipelines.Models;
using ElleVo.Pipelines.PipeTallyImport;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTalliesViewModel : SaveableScreen, IAddRemove
    {  
        private IPipeTallyService service;
        private IPipelineService pipelineService;
        private PipeTallyViewModel selectedTally;
        private AsyncDelegateCommand importCommand;

        public PipeTalliesViewModel(IPipeTallyService service, IPipelineService pipelineService, DialogButtons buttons = DialogButtons.OkCancelApply) : base(buttons)
        {
            this.service = service;
            this.pipelineService = pipelineService;

            Tallies = new AddRangeObservableCollection<PipeTallyViewModel>();

            // Reset fills the collection in one step. These wrappers get the child constructor's
            // default buttons, while tallies added or imported later pass DialogButtons.None.
            Tallies.Reset(service.PipeTallies.Select(s => new PipeTallyViewModel(s, pipelineService)));

            // This object is handed over as the IAddRemove target, so the buttons' enabled state
            // and actions come from CanAdd/Add and CanRemove/Remove below.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
        }

        public AddRangeObservableCollection<PipeTallyViewModel> Tallies { get; set; }

        public PipeTallyViewModel SelectedTally
        {
            get
            {
                return selectedTally;
            }
            set
            {
                selectedTally = value;
                NotifyOfPropertyChange("SelectedTally");
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                // The command is built on the first read and then reused for every later binding.
                if (importCommand == null)
                {
                    importCommand = new AsyncDelegateCommand(() => Import(), () => CanImport());
                }
                return importCommand;
            }
        }

        private async Task Import()
        {
            // A null result means nothing was imported, and both the service and the list are left
            // unchanged.
            PipeTally tally = await ImportPipeTally.Import();

            if (tally != null)
            {
                service.Add(tally);
                PipeTallyViewModel tallyViewModel = new PipeTallyViewModel(tally, pipelineService, DialogButtons.None);
                Tallies.Add(tallyViewModel);
            }
        }

        public bool CanImport()
        {
            // Always true, so this check never disables the import command.
            return true;
        }

        public override bool HasChanges()
        {
            // Returns at the first tally view model that has pending edits. An empty list gives
            // false.
            foreach (PipeTallyViewModel tally in Tallies)
            {

                if (tally.HasChanges())
                {
                    return true;
                }
            }

            return false;
        }

        public override void SaveChanges()
        {
            // Add, Import and Remove already call the service directly, so this loop only covers
            // edits held inside existing tally view models.
            foreach (PipeTallyViewModel tallyViewModel in Tallies)
            {
                if (tallyViewModel.HasChanges())
                {
                    tallyViewModel.SaveChanges();
                }
            }
        }

        public override void RevertChanges()
        {
            foreach (PipeTallyViewModel tallyViewModel in Tallies)
            {
                if (tallyViewModel.HasChanges())
                {
                    tallyViewModel.RevertChanges();
                }
            }
        }

        public bool CanRemove()
        {
            // A selection is required because Remove reads SelectedTally.Tally without a null
            // check.
            return Security.IsSupervisor && SelectedTally != null;
        }

        public void Remove()
        {
            // Only a Yes answer removes anything. The service is updated before the list, while
            // SelectedTally still refers to the view model being removed.
            if (MessageBox.Show("Are you sure you wish to remove this pipe tally?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                service.Remove(SelectedTally.Tally);
                Tallies.Remove(SelectedTally);
            }
        }

        public bool CanAdd()
        {
            return Security.IsSupervisor;
        }

        public void Add()
        {
            // The new tally is registered with the service before it is wrapped and shown,
            // matching the order used by Import.
            PipeTally t = new PipeTally(null);
            service.Add(t);
            PipeTallyViewModel tallyViewModel = new PipeTallyViewModel(t, pipelineService, DialogButtons.None);
            Tallies.Add(tallyViewModel);
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }
    }
}
