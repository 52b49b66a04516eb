/*
 * Dialog for choosing a DTM from IDtmService and naming the terrain to produce from it. Choosing a
 * DTM fills Name, Description and OutputPath, which the user can then edit. OkAsync closes the
 * dialog with a true result so the caller can read those properties.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.DTM;
using ElleVo.Tiles3D;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Tiles3D.ViewModels
{
    internal class TerrainFromDtmConfigViewModel : Screen
    {
        private readonly IDtmService _dtmService;
        private DtmViewModel _selectedDtm;
        private string _outputPath;
        private string _name;
        private string _description;

        public TerrainFromDtmConfigViewModel(IDtmService dtmService)
        {
            _dtmService = dtmService;
            this.DisplayName = "Terrain from DTM";
            // OfType keeps only the IDtm entries, and the list is a snapshot taken at
            // construction, so DTMs added later do not appear.
            DtmOptions = new ObservableCollection<DtmViewModel>(
                _dtmService
                    .Dtms
                    .OfType<IDtm>()
                    .Select(DtmViewModel.Create)
                    );
        }

        public ObservableCollection<DtmViewModel> DtmOptions { get; }

        public DtmViewModel SelectedDtm
        {
            get => _selectedDtm;
            set
            {
                // Reselecting the current DTM returns here, which keeps the user's edits to the
                // fields below.
                if (Equals(value, _selectedDtm)) return;
                _selectedDtm = value;
                // Name is set first because Description is built from it; choosing a different DTM
                // overwrites any earlier edits to all three fields.
                Name = _selectedDtm.Dtm.Name;
                Description = $"Terrain created from {Name}";
                var filename = FileHelpers.MakeValidFileName(_selectedDtm.Dtm.Name, '_'); 
                // The DTM name is passed through MakeValidFileName with '_', given the .terrain
                // extension, and placed under Config.SharedVisuals3DSeafloorProjectFolder.
                OutputPath = Path.Combine(Config.SharedVisuals3DSeafloorProjectFolder, $"{filename}.terrain");
                NotifyOfPropertyChange(nameof(SelectedDtm));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Equal values return early so that no redundant change notification is raised;
                // Description and OutputPath follow the same rule.
                if (value == _name) return;
                _name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        public string OutputPath
        {
            get => _outputPath;
            set
            {
                if (value == _outputPath) return;
                _outputPath = value;
                NotifyOfPropertyChange(nameof(OutputPath));
            }
        }

        public Task OkAsync()
        {
            this.TryClose(true);
            return Task.CompletedTask;
        }

    }

}
