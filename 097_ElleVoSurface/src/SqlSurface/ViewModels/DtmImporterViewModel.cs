/*
 * Provides the shared base for screens that pick an importer file: a derived class supplies the
 * open-file dialog title and filter, reacts in OnFileSelected, and builds an IPoint3DImporter from
 * the chosen file. SelectInputFileCommand runs the dialog, stores the chosen path in Filename and
 * only then calls OnFileSelected, so derived code already sees the new Filename when it runs.
 * Filename, IsValid and GridSpacing raise a change notification only when the new value differs
 * from the stored one.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using Caliburn.Micro;

using ElleVo.Surface.SqlSurface.Models;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    /// <summary>
    /// Abstract view model for choosing an importer, a file for use with that importer, and the Crs that the 
    /// file components are expressed in.
    /// </summary>
    internal abstract class DtmImporterViewModel : Screen
    {
        private string filename;
        private bool isValid;
        private double gridSpacing;
        private RelayCommand selectInputFileCommand;

        public string Filename
        {
            get => filename;
            set
            {
                if (value != filename)
                {
                    filename = value;
                    NotifyOfPropertyChange("Filename");
                }
            }
        }

        public bool IsValid
        {
            get => isValid;
            set
            {
                if (value != isValid)
                {
                    isValid = value;
                    NotifyOfPropertyChange("IsValid");
                }
            }
        }

        public double GridSpacing
        {
            get => gridSpacing;
            set
            {
                if (value != gridSpacing)
                {
                    gridSpacing = value;
                    NotifyOfPropertyChange("GridSpacing");
                }
            }
        }

        public System.Windows.Input.ICommand SelectInputFileCommand
        {
            get
            {
                if (selectInputFileCommand == null)
                {
                    // Built on first read and cached, so every binding gets the same command
                    // instance; the can-execute delegate returns true, so the command is never
                    // disabled.
                    selectInputFileCommand = new RelayCommand(param =>
                    {
                        SelectInputFile();
                    }, param =>
                    {
                        return true;
                    });
                }

                return selectInputFileCommand;
            }
        }

        private void SelectInputFile()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = OpenFileTitle,
                Filter = OpenFileFilter,
                Multiselect = false,
                CheckFileExists = true
            };
            // ShowDialog returns a nullable bool, and comparing with true treats both a cancel and
            // a null result as no selection, leaving Filename unchanged and OnFileSelected
            // uncalled.
            if (dialog.ShowDialog() == true)
            {
                Filename = dialog.FileName;

                OnFileSelected();
            }
        }

        protected abstract string OpenFileTitle { get; }

        protected abstract string OpenFileFilter { get; }

        public abstract void OnFileSelected();

        public abstract IPoint3DImporter CreateImporter();
    }
}
