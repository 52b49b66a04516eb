/*
 * Generic explorer tree node for one observation provider, showing a pass or error symbol from the
 * provider's status. Its children are one node for each source of the provider. The children are
 * rebuilt whenever the provider reports that its sources changed. The detail view model comes from
 * StatusObservationProviderViewModelFactory, which supports only the five known observation types.
 * Dispose detaches both provider events.
 */
using System;
using System.Windows.Controls;
using ElleVo.Common.Events;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// Builds an <see cref="ExplorerItem"/> for an <see cref="ObservationProvider{T}"/>
    /// </summary>
    /// <typeparam name="T">Observation Type for the <see cref="ObservationProvider{T}"/></typeparam>
    public class StatusObservationProviderExplorerItem<T> : ExplorerItem
        where T : Observation
    {
        private readonly ObservationProvider<T> observationProvider;

        private readonly Image goodSymbol = StatusImages.CreateGoodImage();
        private readonly Image badSymbol = StatusImages.CreateBadImage();

        /// <summary>
        /// The view-model factory runs only when the detail view is requested, and the view model
        /// is started before it is returned.
        /// </summary>
        public StatusObservationProviderExplorerItem(ObservationProvider<T> observationProvider) : 
            base(observationProvider.Name, () =>
                                           {
                                               var viewModel = StatusObservationProviderViewModelFactory<T>.Create(observationProvider);
                                               viewModel.Start();
                                               return viewModel;
                                           }, o =>
                                                                                                                                        {                                                                                                                                 (o as IDisposable)?.Dispose();

                                                                                                                                        })
        {
            this.observationProvider = observationProvider;
            // Subscribes before the first status is drawn, so later source changes and status
            // events reach this node.
            this.observationProvider.SourcesChanged += OnSourcesChanged;
            this.observationProvider.StatusUpdated += ObservationProviderStatusUpdated;
            AddObservationSources();
            // Draws the symbol from Unknown until the provider raises its first StatusUpdated
            // event.
            UpdateSymbol(ProviderStatus.Unknown);
        }

        private void AddObservationSources()
        {
            foreach (var s in observationProvider.SourceItems)
            {
                Add(StatusObservationSourceExplorerItemFactory<T>.Create(s));
            }
        }

        /// <summary>
        /// Each child is disposed so it detaches from its source's StatusChanged before the list is
        /// cleared.
        /// </summary>
        private void RemoveObservationSources()
        {
            foreach (var child in Children)
            {
                child.Dispose();
            }
            Children.Clear();
        }

        private void UpdateSymbol(ProviderStatus status)
        {
            SymbolContent = status.HasFlag(ProviderStatus.GoodData) ? goodSymbol : badSymbol;
        }

        /// <summary>
        /// Status updates are detached while the children are disposed and recreated, then
        /// reattached.
        /// </summary>
        private void OnSourcesChanged(object sender, EventArgs e)
        {
            observationProvider.StatusUpdated -= ObservationProviderStatusUpdated;
            RemoveObservationSources();
            AddObservationSources();
            observationProvider.StatusUpdated += ObservationProviderStatusUpdated;
        }

        private void ObservationProviderStatusUpdated(object sender, EventArgs<ProviderStatus> e)
        {
            UpdateSymbol(e.Value);
        }

        /// <summary>
        /// The child nodes are left to the base class Dispose.
        /// </summary>
        public override void Dispose()
        {
            observationProvider.StatusUpdated -= ObservationProviderStatusUpdated;
            observationProvider.SourcesChanged -= OnSourcesChanged;
            base.Dispose();
        }
    }
}
