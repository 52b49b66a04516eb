/*
 * Screen for editing a FileGdbLayer's settings through a private copy of its FileGdbLayerConfig,
 * so edits stay local until saved. HasChanges compares the copy with the layer's config through
 * Equals. SaveChanges hands the layer a further copy and then reloads. RevertChanges, activation
 * and a config change raised by the layer all rebuild the copy, the selected CRS and the
 * ThemeViewModel from the layer, then refresh every binding.
 */
using Caliburn.Micro;
using ElleVo.Geodetics;
using ElleVo.Gis.Layers;
using ElleVo.Gis.ViewModels;
using Esri.FileGDB;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace ElleVo.Gis.FileGdb.ViewModels
{
    /// <summary>
    /// User input for configuring a FileGdb GIS layer
    /// </summary>
    class FileGdbLayerViewModel : GisLayerViewModel
    {
        private FileGdbLayerConfig _config;
        private IHorizontalCrs _horizontalCrs;

        public FileGdbLayerViewModel(FileGdbLayer fileGdbLayer) : base(fileGdbLayer)
        {
            if (fileGdbLayer == null)
                throw new ArgumentNullException();

            // The ThemeViewModel is built on this copy's Theme. HorizontalCrs is not set here and
            // stays null until OnActivate calls UpdateFromModel.
            _config = new FileGdbLayerConfig(fileGdbLayer.Config);
            ThemeViewModel = new ThemeViewModel(_config.Theme);
            AvailableCrses = new ObservableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
        }

        public FileGdbLayer FileGdbLayer => (FileGdbLayer)Layer;

        public string LayerName
        {
            get => _config.Name;
            // Plain pass-throughs: LayerName, Category and SequenceNumber raise no change
            // notification of their own.
            set => _config.Name = value;
        }

        public string Category
        {
            get => _config.Category;
            set => _config.Category = value;
        }

        public int SequenceNumber
        {
            get => _config.SequenceNumber;
            set => _config.SequenceNumber = value;
        }

        public bool ShouldReduce
        {
            get => _config.ShouldReduce;
            set
            {
                _config.ShouldReduce = value;
                NotifyOfPropertyChange(() => ShouldReduce);
            }                
        }

        public ThemeViewModel ThemeViewModel { get; private set; }

        public string FileGdbPath => _config.FileGdbPath;
        public string FeatureClass => _config.FeatureClass;
        /// <summary>
        /// Counted by the data source on every read, not cached.
        /// </summary>
        public int RowCount => FileGdbLayer.VectorDataSource.GetFeatureCount();
        public GisGeometryType GeometryType => FileGdbLayer.GisGeometryType;

        public IHorizontalCrs HorizontalCrs
        {
            get { return _horizontalCrs; }
            set
            {
                if (_horizontalCrs == value)
                {
                    return;
                }

                _horizontalCrs = value;
                // Only the CRS code goes into the config; the CRS object itself is kept for
                // binding.
                _config.CrsId = _horizontalCrs.CrsCode;
                NotifyOfPropertyChange(() => HorizontalCrs);
            }
        }

        public ObservableCollection<IHorizontalCrs> AvailableCrses
        {
            get;
        }

        protected override void OnActivate()
        {
            // Config may be updated from elsewhere
            UpdateFromModel();
            base.OnActivate();
        }

        private void UpdateFromModel()
        {
            // Config may be updated from elsewhere
            _config = new FileGdbLayerConfig(FileGdbLayer.Config);
            // Null when the stored CrsId matches no available CRS.
            _horizontalCrs = AvailableCrses.FirstOrDefault(i => i.CrsCode == _config.CrsId);
            ThemeViewModel = new ThemeViewModel(_config.Theme);
            // Refresh raises notification for every property, because the config, the CRS and the
            // ThemeViewModel were all replaced at once.
            Refresh();
        }

        public override bool HasChanges()
        {
            return !_config.Equals(FileGdbLayer.Config);
        }

        public override void SaveChanges()
        {
            // A copy is passed so that the layer and this screen never share one config instance;
            // reloading afterwards picks up whatever the layer kept.
            FileGdbLayer.UpdateConfig(new FileGdbLayerConfig(_config), false);
            UpdateFromModel();
        }

        public sealed override void RevertChanges()
        {
            UpdateFromModel();
        }

        protected override void HandleLayerConfigChanged()
        {
            // A config change coming from the layer discards any unsaved edits in this screen.
            RevertChanges();
        }
    }
}
