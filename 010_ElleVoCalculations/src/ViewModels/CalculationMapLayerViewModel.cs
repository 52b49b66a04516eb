/*
 * Shows one calculation on a map through two view models. The layer view model holds one entity
 * layer per Geographic2D observation source of the calculation, drawn in the calculation's colour.
 * The entity layer view model draws the calculation's corrected position as a labelled symbol with
 * an error ellipse. When the provider raises Updated, the layer tells every entity layer to
 * UpdateLayer and then queues one coalesced render on the dispatcher. When the provider raises
 * SourcesChanged, the source layers are rebuilt. Both classes save visibility to XML; restoring
 * rebuilds the source layers so each one can pick up its saved settings. Event handlers are
 * attached through the Calculation setters and detached by setting them to null in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Services;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels {
    /// <summary>
    /// Map layer for one calculation; its children are entity layer view models, one per
    /// observation source, all sharing the calculation's colour brush.
    /// </summary>
    public class CalculationMapLayerViewModel : MapLayerViewModel {
        internal const string SerializationName = "Calculation";
        private static TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(500);
        private static TimeSpan AgeAtZero = TimeSpan.FromSeconds(300);
        private static double MaxLayerOpacity = 1;
        private static double MinOpacity = 0.2;
        /// <summary>
        /// Applied to MapLayer.Opacity on each render; starts at full opacity (1).
        /// </summary>
        private double currentOpacity = MaxLayerOpacity;
        private SolidColorBrush calculationBrush;
        /// <summary>
        /// True while a render is queued on the dispatcher, so InvokeRender can fold a burst of
        /// updates into a single render.
        /// </summary>
        private bool pending;

        /// <summary>
        /// Visible starts false here; FromXElement later sets it from saved state and defaults to
        /// true. Calculation is assigned last, so event handlers are attached only after the
        /// initial source layers exist.
        /// </summary>
        public CalculationMapLayerViewModel(MapLayer mapLayer, ICalculation calculation) : base(mapLayer) {
            Visible = false;
            calculationBrush = new SolidColorBrush(calculation.Color);
            // Passes this layer to the calculation's view model factory when that factory
            // implements IHaveMapLayer; otherwise nothing is added.
            AddCalculationEntity(calculation);
            
            if (calculation is ElleVo.Calculations.Models.IBodyStateObservationProvider) {
                var dataProvider = calculation as ElleVo.Calculations.Models.IBodyStateObservationProvider;
                if (dataProvider.Geographic2DDataProvider != null) {
                    SetupGeographic2DObservationLayers(dataProvider.Geographic2DDataProvider);
                }
            }
            Calculation = calculation;
        }

        private ICalculation calculation;
        /// <summary>
        /// Swapping the calculation moves the handlers: the old calculation's provider
        /// Updated/SourcesChanged and ConfigChanged handlers are detached before the new one's are
        /// attached, so setting null, as Dispose does, leaves no subscriptions.
        /// </summary>
        private ICalculation Calculation {
            get => calculation;
            set {
                if (calculation != value) {
                    if (calculation != null) {
                        if (calculation is ElleVo.Calculations.Models.IBodyStateObservationProvider &&
                            (calculation as ElleVo.Calculations.Models.IBodyStateObservationProvider).Geographic2DDataProvider != null) {
                            var dataProvider = (calculation as ElleVo.Calculations.Models.IBodyStateObservationProvider).Geographic2DDataProvider;
                            dataProvider.Updated -= OnDataUpdated;
                            dataProvider.SourcesChanged -= OnSourcesChanged;
                        }
                        calculation.ConfigChanged -= OnCalculationConfigChanged;
                    }
                    calculation = value;
                    if (calculation != null) {
                        if (calculation is ElleVo.Calculations.Models.IBodyStateObservationProvider &&
                            (calculation as ElleVo.Calculations.Models.IBodyStateObservationProvider).Geographic2DDataProvider != null) {
                            var dataProvider = (calculation as ElleVo.Calculations.Models.IBodyStateObservationProvider).Geographic2DDataProvider;
                            dataProvider.Updated += OnDataUpdated;
                            dataProvider.SourcesChanged += OnSourcesChanged;
                        }
                        calculation.ConfigChanged += OnCalculationConfigChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the source layers from scratch whenever the provider's set of sources changes.
        /// </summary>
        private void OnSourcesChanged(object sender, EventArgs e) {
            var observationProvider = sender as ObservationProvider<Geographic2DObservation>;
            // Where is lazy, so each Count() and First() below re-runs the filter over
            // mapEntityLayerViewModels; the loop drains one source view model per pass instead of
            // enumerating a collection it is removing from.
            var entitiesToClear = mapEntityLayerViewModels.Where(s => s is ObservationGeograhic2DSourceMapEntityLayerViewModel);
            while (entitiesToClear.Count() > 0) RemoveGeo2DSourceEntityVM(entitiesToClear.First() as ObservationGeograhic2DSourceMapEntityLayerViewModel);
            SetupGeographic2DObservationLayers(observationProvider);
        }

        private void OnCalculationConfigChanged(object sender, EventArgs e) {
            // Keeps the layer name in step with a renamed calculation.
            Name = calculation.Name;
        }

        private void OnDataUpdated(object sender, EventArgs<CorrectedObservation<Geographic2DObservation>> e) {
            // An exception from one entity layer ends the loop for the remaining layers and is
            // only traced; a render is still requested below.
            try {
                foreach (var entityLayerViewModel in mapEntityLayerViewModels) {
                    entityLayerViewModel.UpdateLayer();
                }
            }
            catch (Exception ex) {
                Trace.WriteLine($"Exception updating calculation observation data: {ex.Message}");
            }
            InvokeRender();
        }

        /// <summary>
        /// A projection change moves every map coordinate, so all entity layers recompute their
        /// positions before the redraw.
        /// </summary>
        protected override void OnProjectionChanged(object sender, EventArgs<int> e) {
            foreach (var entityLayerViewModel in mapEntityLayerViewModels) {
                entityLayerViewModel.UpdateLayer();
            }
            InvokeRender();
        }

        private void InvokeRender() {
            // While a render is queued, further calls are dropped; the queued render reads the
            // current state when it runs, so later updates still show.
            if (!pending) {
                pending = true;
                currentDispatcher.InvokeWithoutBlocking(() => {
                    try {
                        MapLayer.Opacity = currentOpacity;
                        MapLayer.Render();
                    }
                    catch {
                        // do nothing
                    }
                    finally {
                        // Cleared in finally so that a failed Render does not block every later
                        // render.
                        pending = false;
                    }
                });
            }
        }

        private static double CalculateOpacity(TimeSpan age) {
            if (age >= AgeAtZero) return 0d;
            return Math.Round(MaxLayerOpacity - (MaxLayerOpacity - MinOpacity)/AgeAtZero.Ticks*age.Ticks, 2);
        }

        /// <summary>
        /// Sources are added in ascending PriorityIndex order. When itemsXElement is given, it is
        /// the saved layer element whose ObservationSource children carry per-source settings.
        /// </summary>
        private void SetupGeographic2DObservationLayers(ObservationProvider<Geographic2DObservation> dataProvider, XElement itemsXElement = null) {
            if (dataProvider != null && dataProvider.SourceItems.Count() > 0) {
                foreach (ObservationSource<Geographic2DObservation> source in dataProvider.SourceItems.OrderBy(s => s.PriorityIndex)) {
                    AddGeo2dSourceEntity(source, itemsXElement);
                }
            }
        }


        #region Source/Entity Routines

        private void AddCalculationEntity(ICalculation calculation) {
            (calculation?.ViewModelFactory as IHaveMapLayer)?.AddToMap(this);
        }

        private void RemoveCalculationEntity(ICalculation calculation) {
            (calculation?.ViewModelFactory as IHaveMapLayer)?.RemoveFromMap(this);
        }

        private void AddGeo2dSourceEntity(ObservationSource<Geographic2DObservation> source, XElement itemsXElement = null) {
            // Creates the entity layer keyed by the source's Name and Id.
            var entityLayer = CreateEntityLayer(source.Name, source.Id);
            XElement sourceItemXElement = null;
            if (itemsXElement != null) {
                var sourceItemElements = itemsXElement.Elements("ObservationSource");
                if (sourceItemElements != null) {
                    // Picks the first ObservationSource child whose Id attribute converts to a
                    // Guid equal to source.Id. A missing Id gives null and is skipped; non-Guid
                    // text makes the XAttribute conversion throw. With no match, the view model
                    // gets null and uses its own defaults.
                    sourceItemXElement = sourceItemElements.FirstOrDefault(l => {
                        var id = (Guid?)l.Attribute("Id");
                        return id.HasValue && id.Value == source.Id;
                    });
                }
            }
            var newEntity = new ObservationGeograhic2DSourceMapEntityLayerViewModel(entityLayer, source, calculationBrush, sourceItemXElement);
            if (newEntity != null) AddMapEntityLayerViewModel(newEntity);
        }

        private void RemoveGeo2dSourceEntity(ObservationSource<Geographic2DObservation> source) {
            var sourceEntity = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == source.Id);
            if (sourceEntity != null) {
                // Both the map's entity layer and the view model are removed; removing only the
                // view model would leave the drawing on the map.
                MapLayer.RemoveLayer(sourceEntity.EntityLayer, true);
                RemoveMapEntityLayerViewModel(sourceEntity);
            }
        }

        private void RemoveGeo2DSourceEntityVM(ObservationGeograhic2DSourceMapEntityLayerViewModel vm) {
            if (vm != null) {
                MapLayer.RemoveLayer(vm.EntityLayer, true);
                RemoveMapEntityLayerViewModel(vm);
            }
        }
        #endregion Source/Entity Routines



        #region Serialization-related overridden members
        public override XName XName => SerializationName;

        /// <summary>
        /// Writes an element with the calculation's Id, Name and current Visible, then one child
        /// per entity layer view model whose own ToXElement returns non-null.
        /// </summary>
        public override XElement ToXElement(XName name) {
            var xelement = new XElement(XName, new XAttribute("Id", calculation.Id), new XAttribute("Name", calculation.Name),
                new XAttribute("Visible", Visible));

            #region Geo2DSources
            foreach (var mapEntityLayerViewModel in mapEntityLayerViewModels) {
                XElement mapEntityVMElement = mapEntityLayerViewModel.ToXElement(mapEntityLayerViewModel.XName);
                if (mapEntityVMElement != null) xelement.Add(mapEntityVMElement);
            }
            #endregion Geo2DSources
            
            return xelement;
        }

        public override void FromXElement(XElement element) {
            if (element == null) return;
            // A missing Visible attribute means visible.
            Visible = element.Attribute("Visible")?.Value.AsBool() ?? true;
            var bodyStateProvider = calculation as ElleVo.Calculations.Models.IBodyStateObservationProvider;
            if (bodyStateProvider != null && bodyStateProvider.Geographic2DDataProvider != null) {
                // Existing source layers are dropped and rebuilt from the saved element, so each
                // new layer can pick up its matching ObservationSource settings. If the
                // calculation has no Geographic2D provider, nothing is rebuilt.
                var entitiesToClear = mapEntityLayerViewModels.Where(s => s is ObservationGeograhic2DSourceMapEntityLayerViewModel);
                while (entitiesToClear.Count() > 0) RemoveGeo2DSourceEntityVM(entitiesToClear.First() as ObservationGeograhic2DSourceMapEntityLayerViewModel);
                SetupGeographic2DObservationLayers(bodyStateProvider.Geographic2DDataProvider, element);
            }
        }
        #endregion Serialization-related overridden members

        public override void Dispose() {
            // Detaches all event handlers before the base class disposes the layer.
            Calculation = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// Draws a calculation's current corrected position as a labelled CircleX symbol plus an error
    /// ellipse, both in the calculation's colour.
    /// </summary>
    internal class CalculationMapEntityLayerViewModel : MapEntityLayerViewModel {
        internal const string SerializationName = "Calculation";

        /// <summary>
        /// Calculation is assigned first, so the ConfigChanged subscription exists from the start.
        /// isLoaded is set only after both entities are built and added, so an earlier config
        /// change does not touch a null symbol entity. UpdateLayer at the end places the entities
        /// at once.
        /// </summary>
        public CalculationMapEntityLayerViewModel(MapEntityLayer layer, ICalculation calculation) : base(layer) {
            Calculation = calculation;
            calculationBrush = new SolidColorBrush(calculation.Color);

            calculationGeographic2DSolutionEntity = new MapLabeledSymbolEntity(entityLayer.Map, null, this) {
                Name = calculation.Name,
                Label = calculation.Name,
                SymbolType = EntitySymbolType.CircleX,
                SymbolSize = 5,
                Opacity = 0.75,
                LabelBrush = new SolidColorBrush(calculationBrush.Color),
                Stroke = new SolidColorBrush(calculationBrush.Color),
                LabelPosition = PositionOrigin.BottomCenter,
                TextPosition = PositionOrigin.TopLeft,
                LabelMinimumScale = 0.4,
                UniqueName = calculation
            };

            errorEllipseEntity = new MapAnnotatedEllipseEntity(entityLayer.Map, null, this) {
                Name = calculation.Name, Opacity = 0.75, Stroke = new SolidColorBrush(calculationBrush.Color)
            };

            entityLayer.AddVisual(calculationGeographic2DSolutionEntity);
            entityLayer.AddVisual(errorEllipseEntity);

            isLoaded = true;
            UpdateLayer();
        }


        /// <summary>
        /// Guard for OnCalculationConfigChanged; false until the constructor has created the
        /// entities.
        /// </summary>
        private bool isLoaded;
        private SolidColorBrush calculationBrush;
        private MapLabeledSymbolEntity calculationGeographic2DSolutionEntity;
        private MapAnnotatedEllipseEntity errorEllipseEntity;
        protected ICalculation calculation;
        private Map Map => EntityLayer.Map;


        [DisplayName("Label Visibility")]
        public bool LabelVisibility {
            // A hidden label is stored as a Transparent (or null) LabelBrush, so visibility is
            // read back from the brush rather than from a separate flag.
            get {
                if (calculationGeographic2DSolutionEntity == null) return false;
                return calculationGeographic2DSolutionEntity.LabelBrush != null &&
                       calculationGeographic2DSolutionEntity.LabelBrush != Brushes.Transparent;
            }
            set {
                // Showing the label gives it a new brush in the symbol's current stroke colour, so
                // label and symbol match.
                if (value) {
                    if (calculationGeographic2DSolutionEntity != null) 
                        calculationGeographic2DSolutionEntity.LabelBrush = new SolidColorBrush(calculationGeographic2DSolutionEntity.Stroke.Color);
                }
                else {
                    if (calculationGeographic2DSolutionEntity != null) 
                        calculationGeographic2DSolutionEntity.LabelBrush = Brushes.Transparent;
                }
                calculationGeographic2DSolutionEntity.Render();
            }
        }
        
        [DisplayName("Color")]
        public Color Color {
            // The symbol's stroke holds the colour that this property reads and writes.
            get => calculationGeographic2DSolutionEntity.Stroke.Color;
            set {
                if (calculationGeographic2DSolutionEntity != null) {
                    calculationGeographic2DSolutionEntity.Stroke = new SolidColorBrush(value);
                    // The label is recoloured only when shown; a hidden label stays transparent.
                    if (LabelVisibility) calculationGeographic2DSolutionEntity.LabelBrush = new SolidColorBrush(value);
                    calculationGeographic2DSolutionEntity.Render();
                }
            }
        }

        [Browsable(false)]
        public ICalculation Calculation {
            get => calculation;
            set {
                if (calculation != value) {
                    if (calculation != null) {
                        calculation.ConfigChanged -= OnCalculationConfigChanged;
                    }
                    calculation = value;
                    if (calculation != null) {
                        calculation.ConfigChanged += OnCalculationConfigChanged;
                        calculationBrush = new SolidColorBrush(calculation.Color);
                    }
                }
            }
        }

        private void OnCalculationConfigChanged(object sender, System.EventArgs e) {
            if (!isLoaded) return;
            // Only the label follows a rename; Name on the symbol and the ellipse keeps the value
            // set at construction.
            if (calculationGeographic2DSolutionEntity.Label != calculation.Name) {
                calculationGeographic2DSolutionEntity.Label = calculation.Name;
            }
        }


        public override void UpdateLayer() {
            // Hidden layers are skipped, and their entities keep their last position until an
            // update arrives while the layer is visible.
            if (entityLayer.Visibility != Visibility.Visible) return;
            if (calculation is ElleVo.Calculations.Models.IBodyStateObservationProvider) {
                var provider = (calculation as ElleVo.Calculations.Models.IBodyStateObservationProvider).Geographic2DDataProvider;
                if (provider != null) {
                    if (provider.CurrentObservation != null) {
                        var observation = provider.CurrentObservation.Corrected;
                        // A current observation with no corrected value leaves the entities where
                        // they were; the same holds below for a missing or invalid Geographic2D
                        // position.
                        if (observation == null) return;

                        if (observation.Geographic2D != null && observation.Geographic2D.IsValid) {
                            // One projected point serves as both the symbol origin and the ellipse
                            // centre, so the two stay aligned.
                            var point = Projection.ProjectToMap(observation.Geographic2D);
                            calculationGeographic2DSolutionEntity.Origin = point;
                            // The arguments are longitude sigma, latitude sigma, then the lat/lon
                            // covariance, in that order.
                            var errorEllipse = ErrorEllipse.Calculate(observation.SigmaLongitude, observation.SigmaLatitude, observation.CovarianceLatLon);
                            errorEllipseEntity.Centre = point;
                            errorEllipseEntity.SetErrorEllipse(errorEllipse);
                        }
                    }
                }
            }
        }


        #region Serialization-related overridden members
        public override XName XName => SerializationName;

        public override XElement ToXElement(XName name) {
            // Only visibility is saved; colour and label visibility are not written.
            return new XElement(XName, new XAttribute("Visible", Visible));
        }

        public override void FromXElement(XElement element) {
            if (element == null) return;
            try {
                // A missing attribute means visible. Non-boolean text makes the bool? conversion
                // throw; the exception is swallowed and visibility stays unchanged.
                entityLayer.Visibility = ((bool?)element.Attribute("Visible")).GetValueOrDefault(true) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch {
            }
        }
        #endregion Serialization-related overridden members

        public override void Dispose() {
            // Detaches the ConfigChanged handler.
            Calculation = null;
        }
    }
}
