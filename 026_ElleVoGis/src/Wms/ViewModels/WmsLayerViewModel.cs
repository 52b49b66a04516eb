/*
 * Editor view model for one WMS layer's settings. Bound properties change only a private
 * WmsLayerConfig copy of the layer's config. HasChanges compares that copy with the layer's
 * current config, and SaveChanges hands the layer a further copy. Activation, revert, a
 * capabilities refresh and an external config change all rebuild the copy from the model, which
 * discards unsaved edits.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using ElleVo.Gis.ViewModels;
using ElleVo.Gis.Wms.Models;

namespace ElleVo.Gis.Wms.ViewModels
{
    internal class WmsLayerViewModel : GisLayerViewModel
    {
        /// <summary>
        /// Replaced wholesale by UpdateFromModel, so a reference taken before a reload no longer
        /// reflects the editor.
        /// </summary>
        private WmsLayerConfig _config;

        /// <summary>
        /// Kept separately because the config stores only the CRS code; UpdateFromModel resolves it
        /// back from AvailableCrses and leaves it null when no entry matches.
        /// </summary>
        private IHorizontalCrs _horizontalCrs;

        public WmsLayerViewModel(WmsLayer wmsLayer) : base(wmsLayer)
        {
            if (wmsLayer == null) throw new System.ArgumentNullException();

            FormatOptions = new AddRangeObservableCollection<string>();
            Layers = new AddRangeObservableCollection<LayerInfoTreeViewModel>();

            _config = new WmsLayerConfig(wmsLayer.Config);
            AvailableCrses = new ObservableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
        }

        public WmsLayer WmsLayer => (WmsLayer)Layer;

        /// <summary>
        /// Name, Category and SequenceNumber raise no change notification, unlike the other
        /// editable properties.
        /// </summary>
        public string Name
        {
            get => _config.Name;
            set => _config.Name = value;
        }

        public string Category
        {
            get => _config.Category;
            set => _config.Category = value;
        }

        public string Url
        {
            get => _config.WmsUrl;
            set
            {
                _config.WmsUrl = value;
                NotifyOfPropertyChange(nameof(Url));
            }
        }

        public AddRangeObservableCollection<string> FormatOptions { get; }

        public string OutputFormat
        {
            get => _config.MapFormat;
            set
            {
                _config.MapFormat = value;
                NotifyOfPropertyChange(nameof(OutputFormat));
            }
        }

        public IHorizontalCrs HorizontalCrs
        {
            get => _horizontalCrs;
            set
            {
                if (_horizontalCrs == value)
                    return;
                _horizontalCrs = value;
                _config.CrsId = _horizontalCrs.CrsCode;
                NotifyOfPropertyChange(nameof(HorizontalCrs));
            }
        }

        public ObservableCollection<IHorizontalCrs> AvailableCrses { get; }

        public AddRangeObservableCollection<LayerInfoTreeViewModel> Layers { get; }

        public string TimeOut
        {
            // Shown as seconds with one decimal, e.g. a 30 second timeout displays as "30.0 s".
            get => $"{_config.RequestTimeOut.TotalSeconds:0.0} s";
            set
            {
                try
                {
                    // Any parse or assignment exception is swallowed, so invalid text keeps the
                    // previous value and raises no notification.
                    _config.RequestTimeOut = value.FromSecondsString();
                }
                catch
                {
                }
            }
        }

        public bool AutoRefresh
        {
            get => _config.AutoRefresh;
            set
            {
                _config.AutoRefresh = value;
                NotifyOfPropertyChange(nameof(AutoRefresh));
            }
        }

        public string RefreshInterval
        {
            get => $"{_config.RefreshInterval.TotalSeconds:0.0} s";
            set
            {
                try
                {
                    // Same handling as TimeOut: bad text is ignored and the old interval stays.
                    _config.RefreshInterval = value.FromSecondsString();
                }
                catch
                {
                }
            }
        }

        public int SequenceNumber
        {
            get => _config.SequenceNumber;
            set => _config.SequenceNumber = value;
        }

        public double Opacity
        {
            get => _config.Opacity;
            set
            {
                _config.Opacity = value;
                NotifyOfPropertyChange(nameof(Opacity));
            }
        }

        public async Task GetCapabilitiesAsync()
        {
            try
            {
                // After the server refresh, UpdateFromModel reloads the editor so format options
                // and the layer tree show the new capabilities; unsaved edits are dropped at the
                // same time.
                await WmsLayer.WmsSource.RefreshFromServerAsync();
                UpdateFromModel();
            }
            catch (System.Exception exception)
            {
                // Any failure, including one from UpdateFromModel, is shown to the user in a
                // message box instead of propagating.
                await Show.MessageBox(exception.Message, "Error").ExecuteAsync();
            }
        }

        protected override void OnActivate()
        {
            // Reloads on every activation, so edits left unsaved from an earlier activation are
            // discarded.
            UpdateFromModel();
            base.OnActivate();
        }

        private void UpdateFromModel()
        {
            _config = new WmsLayerConfig(WmsLayer.Config);
            FormatOptions.Reset(_config.FormatOptions);

            Layers.Clear();
            // The tree has a single root built from the config's layer info.
            Layers.Add(new LayerInfoTreeViewModel(_config.LayerInfo));

            // Assigns the field directly so the setter does not write the code back into _config;
            // Refresh then notifies bindings of every property.
            _horizontalCrs = AvailableCrses.FirstOrDefault(i => i.CrsCode == _config.CrsId);
            Refresh();
        }

        public override bool HasChanges()
        {
            // WmsLayerConfig.Equals decides what counts as a pending change.
            return !_config.Equals(WmsLayer.Config);
        }

        public override void SaveChanges()
        {
            // Passes a copy so later edits to _config do not alter the config the layer now holds.
            WmsLayer.UpdateConfig(new WmsLayerConfig(_config), false);
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        protected override void HandleLayerConfigChanged()
        {
            // An external config change overwrites pending edits with the model's values.
            RevertChanges();
        }
    }
}
