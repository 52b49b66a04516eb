/*
 * Lists every structure from the provider as a StructureViewModel in a tool pane docked on the
 * left. The list is filled once at construction and then kept in step through the provider's add
 * and remove events, which are detached only when the pane is closed.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Common.ViewModel;
    using Framework;
    using Framework.Services;
    using Events;
    using Models;

    /// <summary>
    /// MEF exports this view model and supplies the provider through the importing constructor.
    /// </summary>
    [Export]
    public class StructuresViewModel : Tool
    {
        [ImportingConstructor]
        public StructuresViewModel(IStructuresProvider structuresProvider)
        {
            if (structuresProvider == null)
            {
                throw new ArgumentNullException();
            }

            DisplayName = LocalizedResources.Strings.Structures;

            StructureVMs = new AddRangeObservableCollection<StructureViewModel>();

            StructuresProvider = structuresProvider;

            // Existing structures are wrapped before the handlers are attached.
            foreach (Structure structure in StructuresProvider.Structures)
            {
                StructureVMs.Add(new StructureViewModel(structure));
            }

            StructuresProvider.StructureAdded += OnStructureAdded;
            StructuresProvider.StructureRemoved += OnStructureRemoved;
        }

        private IStructuresProvider StructuresProvider { get; }

        public override PaneLocation PreferredLocation => PaneLocation.Left;

        public AddRangeObservableCollection<StructureViewModel> StructureVMs { get; protected set; }

        private void OnStructureAdded(object sender, StructureEventArgs e)
        {
            // The new structure is added only if the provider still lists its id.
            Structure newStructure = StructuresProvider.Structures.FirstOrDefault(i => i.Id == e.Structure.Id);
            if (newStructure != null)
            {
                StructureVMs.Add(new StructureViewModel(e.Structure));
            }
        }

        private void OnStructureRemoved(object sender, StructureEventArgs e)
        {
            // SingleOrDefault throws InvalidOperationException if two view models share the id; an
            // unknown id is ignored.
            StructureViewModel structureViewModel = StructureVMs.SingleOrDefault(i => i.Structure.Id == e.Structure.Id);
            if (structureViewModel != null)
            {
                StructureVMs.Remove(structureViewModel);
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Deactivating without closing keeps the subscriptions, so the list stays current
            // while the pane is hidden.
            if (close)
            {
                StructuresProvider.StructureAdded -= OnStructureAdded;
                StructuresProvider.StructureRemoved -= OnStructureRemoved;
            }

            base.OnDeactivate(close);
        }
    }
}
