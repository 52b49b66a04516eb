/*
 * Collects what a direct ESRI ASCII grid import needs: the file path, a name and description, and
 * a horizontal and a vertical CRS. The constructor fills the CRS lists from Geodesy.Instance and
 * preselects its working horizontal CRS and its vertical CRS. Picking a file sets FileName and
 * replaces Name with the file name without its extension. OkAsync closes the dialog with a true
 * result, which the import code checks before it reads these values and opens the file.
 */
using ElleVo.Geodetics;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Common.Commands;

using Microsoft.Win32;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    internal class EsriAsciiGridDirectImporterViewModel : Screen
    {
        private const string OpenFileTitle = "Select ESRI ASCII grid file";
        private const string OpenFileFilter = "ESRI ASCII Grid Files|*.asc;*.txt;";

        private System.Windows.Input.ICommand _selectInputFileCommand;
        private string _fileName;
        private string _name;
        private string _description;

        public EsriAsciiGridDirectImporterViewModel()
        {
            // ObservableCollection copies the entries at construction, so the lists show the CRS
            // available at that moment.
            AvailableHorizontalCrs = new ObservableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
            SelectedHorizontalCrs = Geodesy.Instance.Working;
            AvailableVerticalCrs = new ObservableCollection<IVerticalCrs>(Geodesy.Instance.AvailableVerticalCrs);
            SelectedVerticalCrs = Geodesy.Instance.VerticalCrs;
        }

        public System.Windows.Input.ICommand SelectInputFileCommand
        {
            get
            {
                return _selectInputFileCommand ?? (_selectInputFileCommand =
                            new AsyncDelegateCommand(SelectInputFileAsync));
            }
        }

        /// <summary>
        /// Runs synchronously and returns a completed task only to fit AsyncDelegateCommand.
        /// </summary>
        private Task SelectInputFileAsync()
        {
            var dialog = new OpenFileDialog
            {
                Title = OpenFileTitle,
                Filter = OpenFileFilter,
                Multiselect = false,
                CheckFileExists = true
            };
            if (dialog.ShowDialog() == true)
            {
                FileName = dialog.FileName;
                // Replaces any name typed earlier each time a file is chosen. Example: choosing a
                // file named terrain.asc sets Name to terrain.
                Name = Path.GetFileNameWithoutExtension(FileName); 
            }

            return Task.CompletedTask;
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                if (value == _fileName)
                    return;
                _fileName = value;
                NotifyOfPropertyChange();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name) return;
                _name = value;
                NotifyOfPropertyChange();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                NotifyOfPropertyChange();
            }
        }

        public ObservableCollection<IHorizontalCrs> AvailableHorizontalCrs { get; }
        /// <summary>
        /// Unlike the string properties, the CRS selections raise no change notification when set
        /// in code.
        /// </summary>
        public IHorizontalCrs SelectedHorizontalCrs { get; set; }

        public ObservableCollection<IVerticalCrs> AvailableVerticalCrs { get; }
        public IVerticalCrs SelectedVerticalCrs { get; set; }

        public Task OkAsync()
        {
            TryClose(true);
            return Task.CompletedTask;
        }
    }
}
