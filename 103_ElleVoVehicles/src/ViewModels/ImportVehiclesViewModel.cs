/*
 * Reads vehicles from an XML file and lists them so the user can choose which ones to import and
 * how. Each Vehicle child of a Vehicles root element is turned into a Vehicle by VehicleFactory,
 * which is passed the file sync service, and each Vehicle is wrapped in a row holding an Import
 * flag and an ImportVehicleType. Ok and Cancel close the dialog with true or false.
 */
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Framework.Framework;
using ElleVo.Vehicles.Factories;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    class ImportVehicleViewModel : PropertyChangedBase
    {
        public ImportVehicleViewModel(Vehicle vehicle)
        {
            Vehicle = vehicle;
        }

        public Vehicle Vehicle { get; }
        public string Name => Vehicle.Name;
        /// <summary>
        /// Plain auto-properties that raise no change notification; the view writes them and the
        /// caller reads them after the dialog closes.
        /// </summary>
        public bool Import { get; set; }
        public ImportVehicleType ImportVehicleType { get; set; }
    }

    class ImportVehiclesViewModel : Screen
    {
        private readonly IFileSyncService fileSyncService;

        public ImportVehiclesViewModel(IFileSyncService fileSyncService)
        {
            this.fileSyncService = fileSyncService;
            Vehicles = new BindableCollection<ImportVehicleViewModel>();
            DisplayName = "Import Vehicle";
        }

        public BindableCollection<ImportVehicleViewModel> Vehicles { get; }

        public void LoadFromFile(string fileName)
        {
            // Cleared first, so a file without a Vehicles root leaves an empty list rather than
            // rows from an earlier load.
            Vehicles.Clear();
            var doc = XDocument.Load(fileName);
            var root = doc.Element("Vehicles");
            if (root == null)
                return;
            var vehicles = root.Elements("Vehicle");
            foreach (var vehicle in vehicles)
            {
                Vehicles.Add(new ImportVehicleViewModel(VehicleFactory.Create(vehicle, fileSyncService)));
            }
        }

        public void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
