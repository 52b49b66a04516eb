/*
 * Shows an environmental's reference heading and true wind as text and as two single-item angle
 * charts in a right-hand tool pane. The tool subscribes to the environmental's state events when
 * initialized and unsubscribes only when it is closed. Each event is marshalled to the dispatcher
 * captured at construction. There, DoUpdate rewrites both strings and moves both chart items.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.ConnectionService.Environmental.Events;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;
namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    internal class StatusChartViewModel : Tool
    {
        private readonly Models.Environmental environmental;
        private readonly Dispatcher dispatcher;

        private string headingString;
        private string trueWindString;

        public StatusChartViewModel(Models.Environmental environmental)
            : base(environmental.Id.CreateLayoutItemId(ToolName), null)
        {
            // Captured on the constructing thread, so every state update runs on the thread that
            // created this view model.
            dispatcher = Dispatcher.CurrentDispatcher;

            this.environmental = environmental;

            DisplayName = environmental.Name;
            // Each chart holds exactly one item, which DoUpdate reaches with First().
            HeadingChartItems = new BindableCollection<AngleChartItem>(new[] { new AngleChartItem(0) });
            TrueWindChartItems = new BindableCollection<TrueWindChartItem>(new[] { new TrueWindChartItem() });

        }

        public static readonly string ToolName = $"{nameof(StatusChartViewModel)}";

        public override PaneLocation PreferredLocation
        {
            get { return PaneLocation.Right; }
        }

        public String HeadingString
        {
            get { return headingString; }
            set
            {
                // Unchanged text returns early without a change notification.
                if (value == headingString)
                {
                    return;
                }
                headingString = value;
                NotifyOfPropertyChange("HeadingString");
            }
        }
        public String TrueWindString
        {
            get { return trueWindString; }
            set
            {
                if (value == trueWindString)
                {
                    return;
                }
                trueWindString = value;
                NotifyOfPropertyChange("TrueWindString");
            }
        }

        public BindableCollection<AngleChartItem> HeadingChartItems { get; }

        public BindableCollection<TrueWindChartItem> TrueWindChartItems { get; }

        protected override void OnInitialize()
        {
            environmental.StateChanged += OnStateChanged;

            base.OnInitialize();
        }
        protected override void OnDeactivate(bool close)
        {
            // Deactivation without close keeps the subscription, so a hidden but open tool still
            // updates.
            if (close)
            {
                environmental.StateChanged -= OnStateChanged;
            }
            base.OnDeactivate(close);
        }

        private void OnStateChanged(object sender, CalculationStateEventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(() => DoUpdate(e.CalculationState));
        }
        private void DoUpdate(CalculationState state)
        {
            if (state == null)
            {
                return;
            }
            HeadingString = $"HDG: {state.ReferenceHeading.ToDisplayAngleString()}";

            // The wind angle is reversed and normalized once, then used for both the text and the
            // chart, so the two show the same value.
            var trueWindToDirectionNormalized = state.TrueWindDirectionTo.Reverse().NormalizePositive();

            TrueWindString = $"{state.TrueWindSpeed.ToSpeedDisplayString()} @ {trueWindToDirectionNormalized.ToDisplayAngleString()}";
            HeadingChartItems.First().UpdateAngle(state.ReferenceHeading.DecimalDegrees);
            TrueWindChartItems.First().UpdateAngle(trueWindToDirectionNormalized.DecimalDegrees);
        }
    }
}
