/*
 * Holds the chart data for an INS status plot: one heading item, one error ellipse, a time-limited
 * history of positions and a buffer of aiding scatter items. UpdateState adds a history point
 * straight away and parks the newest state in a field through an atomic exchange; Update later
 * takes that state, clearing the field, and applies it to the heading text, the ellipse, the
 * heading item and the opacity and geometry of buffered items. States that arrive between two
 * Update calls are collapsed to the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using AgingPolarScatterItem = ElleVo.IO.IxBlueIns.ViewModels.AgingPolarScatterItem;
using RelativePositionChartItem = ElleVo.IO.IxBlueIns.ViewModels.RelativePositionChartItem;

namespace ElleVo.IO.Lodestar.ViewModels
{
    public class InsStatusPlotViewModel : Screen
    {
        /// <summary>
        /// Each list always holds exactly one item, added in the constructor and reached with
        /// First() in Update.
        /// </summary>
        private readonly List<AngleChartItem> headingChartItems;
        private readonly List<ErrorEllipseChartItem> errorEllipseChartItems;

        private readonly ObservableObservationBuffer<AgingPolarScatterItem> observationBuffer;
        private readonly ObservableObservationBuffer<RelativePositionChartItem> historyBuffer;

        private string headingString;
        
        private InsState stateRef;

        public InsStatusPlotViewModel()
        {
            headingChartItems = new List<AngleChartItem>();
            headingChartItems.Add(new AngleChartItem(0.0));

            errorEllipseChartItems = new List<ErrorEllipseChartItem>();
            errorEllipseChartItems.Add(new ErrorEllipseChartItem());

            historyBuffer = new ObservableObservationBuffer<RelativePositionChartItem>(TimeSpan.FromSeconds(1));
            observationBuffer = new ObservableObservationBuffer<AgingPolarScatterItem>(TimeSpan.FromSeconds(1));

            // Both buffers are then set to keep 30 s of items.
            BufferDuration = TimeSpan.FromSeconds(30.0);
            HistoryBufferDuration = TimeSpan.FromSeconds(30.0);

            DummyItems = new BindableCollection<PolarChartItem>();

            DummyItems.Add(new PolarChartItem(0.02, 0.0001));
            DummyItems.Add(new PolarChartItem(0.01, 1.0));
        }

        public TimeSpan BufferDuration
        {
            get => observationBuffer.BufferDuration;
            set => observationBuffer.BufferDuration = value;
        }

        public TimeSpan HistoryBufferDuration
        {
            get => historyBuffer.BufferDuration;
            set => historyBuffer.BufferDuration = value;
        }

        public string HeadingString
        {
            get => headingString;
            set
            {
                // Skips the change notification when the text is unchanged.
                if (value == headingString) return;
                headingString = value;
                NotifyOfPropertyChange(nameof(HeadingString));
            }
        }

        public IReadOnlyList<ErrorEllipseChartItem> ErrorEllipses => errorEllipseChartItems;

        public IReadOnlyList<AngleChartItem> HeadingChartItems => headingChartItems;

        public BindableCollection<RelativePositionChartItem> History => historyBuffer.Items;

        public BindableCollection<AgingPolarScatterItem> AidingItems => observationBuffer.Items;

        public BindableCollection<PolarChartItem> DummyItems { get; }

        public void UpdateState(InsState newState)
        {
            // A null state adds no history but still clears any pending state below.
            if(newState != null)
                AddHistoryItem(new RelativePositionChartItem(newState.SystemTime, newState.Geographic2D));
            Interlocked.Exchange(ref stateRef, newState);
        }

        private void AddHistoryItem(RelativePositionChartItem historyItem)
        {
            historyBuffer.AddItem(historyItem);
        }

        public void AddAidingItem(AgingPolarScatterItem aidingItem)
        {
            observationBuffer.AddItem(aidingItem);
        }

        public void Update()
        {
            // Taking and clearing in one step means a second Update with no new state does
            // nothing.
            var state = Interlocked.Exchange(ref stateRef, null);
            if (state != null)
            {
                HeadingString = "HDG: " + state.Heading.ToDisplayAngleString();

                // An invalid semi-major axis leaves the ellipse at its previous shape.
                if (state.ErrorEllipseSemiMajor.IsValid)
                {
                    errorEllipseChartItems.First().UpdateAngle(state.ErrorEllipseAngle, state.ErrorEllipseSemiMajor,
                        state.ErrorEllipseSemiMinor);
                }

                headingChartItems.First().UpdateAngle(state.Heading.DecimalDegrees);

                foreach (var item in observationBuffer.Items)
                    item.UpdateOpacity(BufferDuration.TotalSeconds / 3.0);
                foreach (var item in historyBuffer.Items)
                {
                    // Each history point's distance and angle are recomputed from the latest
                    // position.
                    item.UpdateDistanceAngle(state.Geographic2D);
                    item.UpdateOpacity(BufferDuration.TotalSeconds / 3.0);
                }
            }
        }
    }
}
