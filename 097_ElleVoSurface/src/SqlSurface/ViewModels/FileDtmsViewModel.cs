/*
 * Specialises the DTM list screen for file-based DTMs held by a FileDtmService. Selecting a DTM
 * opens a FileDtmViewModel without dialog buttons, Remove asks the user to confirm before passing
 * the selected DTM to the service, and the import command, always enabled here, loads existing
 * packages through the service.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Surface.SqlSurface.Models;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    /// <summary>
    /// Gets FileDtm objects as DTM view models for viewing and editing.
    /// </summary>
    internal class FileDtmsViewModel : DtmsBaseViewModel<FileDtm>
    {
        public FileDtmsViewModel(FileDtmService service, DialogButtons dialogButtons = DialogButtons.Close)
            : base(service, dialogButtons)
        { }

        /// <summary>
        /// The constructor only accepts a FileDtmService, so this cast of the shared base field
        /// returns that service.
        /// </summary>
        private FileDtmService fileService => service as FileDtmService;

        /// <see cref="DtmsBaseViewModel{T}"/>
        protected override DtmViewModel GetViewModel(FileDtm item)
        {
            return new FileDtmViewModel(item, DialogButtons.None);
        }

        public override void Remove()
        {
            // Nothing is removed when no DTM is selected or the user answers No.
            if (selectedItem != null &&
                MessageBox.Show($"Are you sure you want to remove DTM {selectedItem.Name}?", "Remove DTM", MessageBoxButton.YesNo)
                == MessageBoxResult.Yes)
            {
                fileService.RemoveDtm(selectedItem);
            }
        }

        /// <summary>
        /// Loads the existing DTM packages.
        /// </summary>
        protected override async Task CreateFromImportAsync()
        {
            await fileService.LoadExistingPackages();
        }

        public override bool CanCreateFromImport()
        {
            return true;
        }
    }
}
