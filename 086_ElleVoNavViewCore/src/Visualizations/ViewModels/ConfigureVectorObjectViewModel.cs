/*
 * Binds a 2D vector drawing's file, offsets, rotation, X and Y scales and unit straight onto the
 * VectorObject, with no save or revert step. Changing the file name starts an asynchronous reload
 * of the drawing's CAD entities, which calls UpdateDisplay when the load completes. Each offset,
 * rotation, scale and unit setter writes to the model and calls UpdateDisplay before notifying.
 * The ILocalMap service is resolved from the IoC container on first access to LocalMap, not at
 * construction. Height and Width live only on this view model.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Cad.Transform;
using ElleVo.NavViewCore.LocalizedResources;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public partial class ConfigureVectorObjectViewModel : Screen
    {
        private readonly IFileSyncService fileService;
        private readonly VectorObject model;
        private readonly Lazy<ILocalMap> lazyLocalMap;
        private IReadOnlyList<AutoCadEntity> cadEntities;
        private IDisposable displayLayer;

        public ConfigureVectorObjectViewModel(VectorObject model, IFileSyncService fileSyncService)
        {
            // The unit options list every EngineeringCrsId value, in the order Enum.GetValues
            // returns them, which is sorted by underlying value.
            OutlineUnitOfMeasureOptions = new BindableCollection<EngineeringCrsId>((EngineeringCrsId[])Enum.GetValues(typeof(EngineeringCrsId)));
            this.model = model;
            fileService = fileSyncService;
            // Lazy defers IoC.Get until LocalMap is first read, then caches the resolved instance
            // for later reads.
            lazyLocalMap = new Lazy<ILocalMap>(() => IoC.Get<ILocalMap>());

            // The load is started without awaiting, so the constructor returns before the CAD
            // entities are available.
            UpdateCadEntitiesAsync();
        }

        public ILocalMap LocalMap => lazyLocalMap.Value;

        public string FileName
        {
            get { return model.FileName; }
            set
            {
                // A null name is stored as an empty string.
                model.FileName = value ?? string.Empty;
                // The reload starts before the notification and finishes later. cadEntities and
                // UpdateDisplay change only when the load returns.
                UpdateCadEntitiesAsync();
                NotifyOfPropertyChange(nameof(FileName));
            }
        }

        public Length OffsetX
        {
            get { return model.Offsets.X; }
            set
            {
                model.Offsets.X = value;
                UpdateDisplay();
                NotifyOfPropertyChange(nameof(OffsetX));
            }
        }

        public Length OffsetY
        {
            get { return model.Offsets.Y; }
            set
            {
                model.Offsets.Y = value;
                UpdateDisplay();
                NotifyOfPropertyChange(nameof(OffsetY));
            }
        }

        public Angle Rotation
        {
            get { return model.Rotation; }
            set
            {
                model.Rotation = value;
                UpdateDisplay();
                NotifyOfPropertyChange(nameof(Rotation));
            }
        }

        public double ScaleX
        {
            get { return model.ScaleX; }
            set
            {
                model.ScaleX = value;
                UpdateDisplay();
                NotifyOfPropertyChange(nameof(ScaleX));
            }
        }

        public double ScaleY
        {
            get { return model.ScaleY; }
            set
            {
                model.ScaleY = value;
                UpdateDisplay();
                NotifyOfPropertyChange(nameof(ScaleY));
            }
        }

        public BindableCollection<EngineeringCrsId> OutlineUnitOfMeasureOptions { get; }

        public EngineeringCrsId Unit
        {
            get { return model.Unit; }
            set
            {
                model.Unit = value;
                UpdateDisplay();
                NotifyOfPropertyChange(nameof(Unit));
            }
        }

        private DelegateResultCommand selectFileCommand;
        public DelegateResultCommand SelectFileCommand
        {
            get { return selectFileCommand ?? (selectFileCommand = new DelegateResultCommand(SelectFile)); }
        }

        private IEnumerable<IResult> SelectFile()
        {
            // The first filter entry groups xaml, dwg, dxf and shp, while veh files appear only
            // under their own entry.
            var filter = "All 2D drawing files (*.xaml;*.dwg;*.dxf;*.shp)|*.xaml;*.dwg;*.dxf;*.shp|Autodesk RealDWG (*.dwg,*.dxf)|*.dwg;*.dxf|Vessel Files (*.xaml)|*.xaml|Shape Files (*.shp)|*.shp|WinFrog Vehicle (*.veh)|*.veh";
            var fileName = FileHelpers.GetOpenFileName(filter, "Open File");
            // A null or empty name ends the command with no change.
            if (string.IsNullOrEmpty(fileName)) yield break;
            // The name is assigned through the FileName setter so the entity reload and the
            // notification both happen.
            FileName = fileName;

            yield break;
        }

        /// <summary>
        /// Height and Width are not read from or written to the model here. They change only
        /// through their own setters.
        /// </summary>
        private Length height;
        public Length Height
        {
            get { return height; }
            set
            {
                height = value;
                NotifyOfPropertyChange(nameof(Height));
            }
        }

        private Length width;
        public Length Width
        {
            get { return width; }
            set
            {
                width = value;
                NotifyOfPropertyChange(nameof(Width));
            }
        }

        /// <summary>
        /// Exceptions from the load or from UpdateDisplay are caught and written to Trace. After a
        /// failed load, cadEntities keeps its previous value and UpdateDisplay is skipped.
        /// </summary>
        private async void UpdateCadEntitiesAsync()
        {
            try
            {
                cadEntities = await CadEntityRepository.LoadCadEntitiesAsync(model.FileName);
                UpdateDisplay();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }
     }
}
