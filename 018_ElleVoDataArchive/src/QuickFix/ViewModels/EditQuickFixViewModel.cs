/*
 * Edit dialog for an existing fix that shows the fix name in its title and wraps the fix's images
 * for display. OkCommand closes the dialog with true and stays disabled while Name is blank or
 * whitespace, and Cancel closes it with false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class EditQuickFixViewModel : FixViewModel
    {
        DelegateCommand okCommand;

        public EditQuickFixViewModel(ElleVo.DataArchive.DataModels.Fix fix) : base(fix)
        {
            DisplayName = "Edit Fix " + fix.Name;
            if (fix.Images != null)
            {
                // Images stays null when the fix has none, which ImagesVisibility turns into
                // Collapsed.
                Images = new ObservableCollection<FixImageViewModel>(fix.Images.Select(i => new FixImageViewModel(i)));
            }
        }

        public ObservableCollection<FixImageViewModel> Images { get; }

        public Visibility ImagesVisibility => Images != null && Images.Any() ? Visibility.Visible : Visibility.Collapsed;

        public ICommand OkCommand => okCommand ?? (okCommand = new DelegateCommand(Ok, OkEnabled));

        bool OkEnabled()
        {
            return !string.IsNullOrWhiteSpace(Name);
        }

        void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
