/*
 * Acts as the parent map layer for all calculations of one provider. It listens to the provider's
 * CalculationAdded and CalculationRemoved events. For each calculation, including those present at
 * construction, it asks that calculation's view model factory to add or remove the calculation's
 * own layer under this one. The child map layer view models are saved as children of a
 * Calculations element. Dispose removes the child layer for each calculation by Id and then
 * detaches from the provider.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Calculations.Events;
using ElleVo.Calculations.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;


namespace ElleVo.Calculations.ViewModels {
    public class CalculationsMapLayerViewModel : MapLayerViewModel {
        internal const string SerializationName = "Calculations";

        /// <summary>
        /// The provider is assigned and its events hooked before the existing calculations are
        /// added.
        /// </summary>
        public CalculationsMapLayerViewModel(MapLayer mapLayer, ICalculationProvider calculationProvider, XElement itemsXElement = null) : base(mapLayer) {
            CalculationProvider = calculationProvider;
            foreach (var calculation in calculationProvider.Calculations) {
                AddCalculationEntity(calculation);
            }
        }

        private ICalculationProvider calculationProvider;
        /// <summary>
        /// The old provider's handlers are detached before the new ones are attached; assigning
        /// null detaches them entirely.
        /// </summary>
        private ICalculationProvider CalculationProvider {
            get => calculationProvider;
            set {
                if (calculationProvider != value) {
                    if (calculationProvider != null) {
                        calculationProvider.CalculationAdded -= OnCalculationAdded;
                        calculationProvider.CalculationRemoved -= OnCalculationRemoved;
                    }
                    calculationProvider = value;
                    if (calculationProvider != null) {
                        calculationProvider.CalculationAdded += OnCalculationAdded;
                        calculationProvider.CalculationRemoved += OnCalculationRemoved;
                    }
                }
            }
        }

        private void OnCalculationRemoved(object sender, CalculationCollectionChangedEventArgs e) {
            RemoveCalculationEntity(e.Calculation);
        }

        private void OnCalculationAdded(object sender, CalculationCollectionChangedEventArgs e) {
            AddCalculationEntity(e.Calculation);
        }

        /// <summary>
        /// The factory is asked only when it implements IHaveMapLayer; null calculations and other
        /// factories are ignored.
        /// </summary>
        private void AddCalculationEntity(ICalculation calculation) {
            (calculation?.ViewModelFactory as IHaveMapLayer)?.AddToMap(this);
        }

        private void RemoveCalculationEntity(ICalculation calculation) {
            (calculation?.ViewModelFactory as IHaveMapLayer)?.RemoveFromMap(this);
        }


        #region Serialization-related overridden members
        public override XName XName => SerializationName;

        /// <summary>
        /// Each child layer writes its own element under its own XName; null results are left out.
        /// </summary>
        public override XElement ToXElement(XName name) {
            var xelement = new XElement(XName, new XAttribute("Visible", Visible));
            #region MapLayerViewModels
            foreach (var mapLayerViewModel in mapLayerViewModels) {
                var mapLayerVMElement = mapLayerViewModel.ToXElement(mapLayerViewModel.XName);
                if (mapLayerVMElement != null) xelement.Add(mapLayerVMElement);
            }
            #endregion MapLayerViewModels

            return xelement;
        }

        public override void FromXElement(XElement element) {
            base.FromXElement(element);
        }
        #endregion Serialization-related overridden members

        public override void Dispose() {
            // remove any child map layers
            foreach (var calc in calculationProvider.Calculations) {
                // Both the map layer and its view model are looked up by the calculation's Id.
                MapLayer.RemoveMapLayer(calc.Id);
                RemoveMapLayerViewModel(calc.Id);
            }
            
            // Handlers are detached only after the loop, because the loop still reads
            // calculationProvider.
            CalculationProvider = null;
            base.Dispose();
        }
    }
}
