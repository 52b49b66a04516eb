/*
 * Builds explorer tree nodes for single observation sources. Each node shows a pass symbol while
 * its source is valid and not stale, and an error symbol otherwise. A factory gives geographic 2D
 * sources their own subclass and all other sources the generic node. Each node listens to its
 * source's StatusChanged event until it is disposed.
 */
using System;
using System.Windows.Controls;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public static class StatusObservationSourceExplorerItemFactory<T> where T : Observation
    {
        /// <summary>
        /// Geographic2DSource gets the specialized subclass, cast back to the generic node type;
        /// any other source gets the generic node.
        /// </summary>
        public static StatusObservationSourceExplorerItem<T> Create(Models.IObservationSource<T> observationSource)
        {
            if (observationSource is Geographic2DSource)
            {
                return new StatusGeographic2DObservationSourceExplorerItem(observationSource as Geographic2DSource) as StatusObservationSourceExplorerItem<T>;
            }

            return new StatusObservationSourceExplorerItem<T>(observationSource);
        }
    }

    /// <summary>
    /// ExplorerItem for a ObservationSource
    /// </summary>
    /// <remarks>
    /// StatusObservationSourceExplorerItem is the base class.
    /// The following classes are inherited from this class: 
    ///    StatusGeographic2DObservationSourceExplorerItem,...
    /// </remarks>
    public class StatusObservationSourceExplorerItem<T> : ExplorerItem where T : Observation
    {
        private readonly Models.IObservationSource<T> observationSource;

        private readonly Image goodSymbol = StatusImages.CreateGoodImage();
        private readonly Image badSymbol = StatusImages.CreateBadImage();

        /// <summary>
        /// Orders the node among its siblings by the source's PriorityIndex. The symbol is drawn
        /// once before subscribing, so the node is correct even before the first StatusChanged
        /// event.
        /// </summary>
        public StatusObservationSourceExplorerItem(Models.IObservationSource<T> observationSource) : base(observationSource.Name)
        {
            this.observationSource = observationSource;
            Priority = observationSource.PriorityIndex;
            UpdateSymbol();
            observationSource.StatusChanged += OnSourceStatusChanged;
        }

        private void UpdateSymbol()
        {
            // Both conditions must hold for the pass symbol. Example: a valid but stale source
            // shows the error symbol.
            SymbolContent = (observationSource.IsValid && !observationSource.IsStale) ? goodSymbol : badSymbol;
        }

        private void OnSourceStatusChanged(object sender, EventArgs e)
        {
            UpdateSymbol();
        }

        /// <summary>
        /// Detaches from StatusChanged, which the provider node relies on when it disposes its
        /// children during a rebuild.
        /// </summary>
        public override void Dispose()
        {
            observationSource.StatusChanged -= OnSourceStatusChanged;
            base.Dispose();
        }
    }

    /// <summary>
    /// StatusObservationSourceExplorerItem for a Geographic2DSource
    /// </summary>
    public class StatusGeographic2DObservationSourceExplorerItem : StatusObservationSourceExplorerItem<Geographic2DObservation>
    {
        public StatusGeographic2DObservationSourceExplorerItem(Geographic2DSource observationSource) : base(observationSource)
        {
        }
    }
}
