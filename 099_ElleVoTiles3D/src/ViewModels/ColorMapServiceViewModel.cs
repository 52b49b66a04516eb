/*
 * Editing screen for the colour map list held by Tiles3DService. UpdateFromModel builds the
 * editable list from new ColorMapConfig instances made from the service's configs. HasChanges
 * compares that list against the service, SaveChangesAsync pushes fresh instances back, and
 * RevertChanges rebuilds the list from the service.
 */
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Tiles3D.ViewModels
{
    internal class ColorMapServiceViewModel : SaveableScreenAsync
    {
        private readonly Tiles3DService _tiles3DService;

        public ColorMapServiceViewModel(Tiles3DService tiles3DService, DialogButtons dialogButtons): base(dialogButtons)
        {
            this._tiles3DService = tiles3DService;
            UpdateFromModel();
        }

        public ColorMapsViewModel ColorMapsViewModel { get; private set; }

        private void UpdateFromModel()
        {
            // The whole child view model is replaced, so the notification is needed for bound
            // views to switch to the new instance.
            this.ColorMapsViewModel = new ColorMapsViewModel(_tiles3DService.ColorMapConfigs.Select(i => new ColorMapConfig(i)));
            NotifyOfPropertyChange(nameof(ColorMapsViewModel));
        }

        public override bool HasChanges()
        {
            // Compares element by element and in order, so reordering, adding or removing a map
            // counts as a change.
            return !_tiles3DService.ColorMapConfigs.SequenceEqual(this.ColorMapsViewModel.Items.Select(i => i.Config));
        }

        public override Task SaveChangesAsync()
        {
            _tiles3DService.UpdateColorMaps(this.ColorMapsViewModel.Items.Select(i => new ColorMapConfig(i.Config)));
            return Task.CompletedTask;
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
