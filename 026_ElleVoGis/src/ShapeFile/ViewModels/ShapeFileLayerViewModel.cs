/*
 * Edits a shape file layer's settings through a private copy of its config, so changes stay local
 * until saved. Bound properties write into that copy, and HasChanges compares it with the layer's
 * current config. SaveChanges hands a further copy to ShapeFileLayer.UpdateConfig. Activation,
 * RevertChanges and HandleLayerConfigChanged all reload the copy from the layer, discarding
 * unsaved edits.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Gis.ViewModels;
using ElleVo.Framework;
using ElleVo.Gis.Core;
using ElleVo.Gis.Layers;
using ElleVo.Geodetics;
using LocalizedStrings = ElleVo.Gis.LocalizedResources.Strings;


namespace ElleVo.Gis.ShapeFile.ViewModels
{
    internal class ShapeFileLayerViewModel : GisLayerViewModel
    {
        private ShapeFileLayerConfig _config;
        public ShapeFileLayerViewModel(ShapeFileLayer shapeFileLayer) : base(shapeFileLayer)
        {
            DisplayName = LocalizedStrings.ShapeFileConfig;

            if (shapeFileLayer == null) throw new ArgumentNullException();

            _config = new ShapeFileLayerConfig(shapeFileLayer.Config);

            // ThemeViewModel edits the copy's Theme, so it is rebuilt whenever _config is
            // replaced.
            ThemeViewModel = new ThemeViewModel(_config.Theme);

            AvailableCrses = new ObservableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
        }

        public ShapeFileLayer ShapeFileLayer => (ShapeFileLayer)Layer;

        #region Tab Items
        public string LayerName
        {
            get => _config.Name;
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

        public double Opacity
        {
            get => _config.Opacity;
            set => _config.Opacity = value;
        }

        public ThemeViewModel ThemeViewModel { get; private set; }

        #endregion Tab Items


        public string FileName
        {
            get => _config.FileName;
            set => _config.FileName = value;
        }

        public bool ShouldReduce
        {
            get => _config.ShouldReduce;
            set
            {
                _config.ShouldReduce = value;
                // Among the setters, only this one and HorizontalCrs raise a property change
                // notification.
                NotifyOfPropertyChange(() => ShouldReduce);
            }
        }


        /// <summary>
        /// Both values are set when the layer's data source is first created, so they show defaults
        /// until then.
        /// </summary>
        public GisGeometryType ShapeType => ShapeFileLayer.GisGeometryType;
        public int FeatureCount => ShapeFileLayer.FeatureCount;


        private IHorizontalCrs _horizontalCrs;
        public IHorizontalCrs HorizontalCrs
        {
            get => _horizontalCrs;
            set
            {
                if (_horizontalCrs == value) return;
                _horizontalCrs = value;
                // Selecting a CRS writes its code into the edited copy.
                _config.CrsId = _horizontalCrs.CrsCode;
                NotifyOfPropertyChange(() => HorizontalCrs);
            }
        }

        public ObservableCollection<IHorizontalCrs> AvailableCrses { get; }

        public bool LoadDbf
        {
            get => _config.LoadDbf;
            set => _config.LoadDbf = value;
        }


        protected override void OnActivate()
        {
            UpdateFromModel();
            base.OnActivate();
        }

        private void UpdateFromModel()
        {
            _config = new ShapeFileLayerConfig(ShapeFileLayer.Config);

            // Assigned to the field rather than the property, so loading does not write CrsId
            // back. The value is null when no available CRS has the stored code.
            _horizontalCrs = AvailableCrses.FirstOrDefault(i => i.CrsCode == _config.CrsId);

            ThemeViewModel = new ThemeViewModel(_config.Theme);

            Refresh();
        }

        public override bool HasChanges()
        {
            return _config.Equals(ShapeFileLayer.Config) == false;
        }

        public override void SaveChanges()
        {
            var config = new ShapeFileLayerConfig(_config);
            // UpdateConfig treats this as a local edit: it marks the layer as updated and raises
            // ConfigChanged. It does nothing if the configs are already equal.
            ShapeFileLayer.UpdateConfig(config);
        }

        public sealed override void RevertChanges()
        {
            UpdateFromModel();
            Refresh();
        }

        /// <summary>
        /// Reloads from the layer, dropping any unsaved edits in this view model.
        /// </summary>
        protected override void HandleLayerConfigChanged()
        {
            RevertChanges();
        }
    }
}
