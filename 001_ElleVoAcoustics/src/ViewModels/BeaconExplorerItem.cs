/*
 * Wraps one Beacon as an explorer tree node whose label and anchor icon follow the beacon's name
 * and symbol colour. The constructor captures the current thread's dispatcher and subscribes to
 * Beacon.Changed. Each change is handed to that dispatcher so that UpdateSymbol rebuilds the label
 * and icon there. Dispose removes the subscription.
 */
using System.Windows.Threading;
using System;
using Caliburn.Micro;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.fa;
using System.Windows;
using System.Windows.Media;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.Views;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class BeaconExplorerItem : ExplorerItem
    {
        private readonly Dispatcher _dispatcher;

        public BeaconExplorerItem(Beacon beacon)
            : base(beacon.Name, () => BeaconViewModelFactory.Create(beacon, DialogButtons.Save | DialogButtons.Cancel), null)
        {
            DisplayName = beacon.Name ?? "--";
            Priority = 10;
            var symbolBrush = new SolidColorBrush(beacon.GraphicConfig.SymbolConfig.Color);
            // Freezing makes the brush read-only, which WPF requires before a brush can be used
            // from threads other than the one that created it.
            symbolBrush.Freeze();
            SymbolContent =
                new FontAwesome
                {
                    Icon = FontAwesomeIcon.FaAnchorSolid,
                    Foreground = symbolBrush
                };
            Beacon = beacon;
            _dispatcher = Dispatcher.CurrentDispatcher;
            // Subscribed last, after Beacon and _dispatcher are set, because the handler reads
            // both.
            Beacon.Changed += OnBeaconChanged;
        }

        internal Beacon Beacon { get; }

        private void OnBeaconChanged(object sender, EventArgs e)
        {
            _dispatcher?.InvokeWithoutBlocking(UpdateSymbol);
        }

        public override void Dispose()
        {
            Beacon.Changed -= OnBeaconChanged;
        }

        private void UpdateSymbol()
        {
            DisplayName = Beacon.Name;

            var symbolBrush = new SolidColorBrush(Beacon.GraphicConfig.SymbolConfig.Color);
            symbolBrush.Freeze();
            // A new brush and icon object replace SymbolContent, so bindings see a changed value
            // rather than an edited one.
            SymbolContent =
                new FontAwesome
                {
                    Icon = FontAwesomeIcon.FaAnchorSolid,
                    Foreground = symbolBrush
                };
        }
    }
}
