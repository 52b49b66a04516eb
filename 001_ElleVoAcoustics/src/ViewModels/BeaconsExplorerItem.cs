/*
 * Builds the "Beacons" explorer node and keeps its children in step with the beacon service. The
 * constructor adds a BeaconExplorerItem for each beacon that passes the selector, sorted by name,
 * then subscribes to the service's Added, Removed and ConfigChanged events. Each handler hands its
 * change to Children to the dispatcher captured at construction, so the collection is only touched
 * there. Added beacons are appended at the end, and name order is restored when ConfigChanged
 * re-sorts. Dispose unsubscribes all three handlers.
 */
using Caliburn.Micro;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.fa;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class BeaconsExplorerItem : ExplorerItem
    {
        private readonly IBeaconService compattService;
        private readonly IBeaconSelector beaconSelector;

        public BeaconsExplorerItem(IBeaconService beaconService, IBeaconSelector beaconSelector)
            : base("Beacons", () => new BeaconCollectionExplorerViewModel(beaconService, beaconSelector), null)
        {
            Priority = 10;
            SymbolContent = ImageFromImageSource(new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/BouyRed.png")));
            compattService = beaconService;
            this.beaconSelector = beaconSelector;
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Children are created before the events are hooked, so this loop covers the beacons
            // present now and the handlers cover later ones.
            foreach (var beacon in compattService.Beacons.Where(beaconSelector.BeaconSelector).OrderBy(s => s.Name))
            {
                Add(new BeaconExplorerItem(beacon));
            }
            compattService.Added += OnBeaconAdded;
            compattService.Removed += BeaconRemoved;
            compattService.ConfigChanged += OnConfigChanged;
        }

        private void OnBeaconAdded(object sender, EventArgs<Beacon> item)
        {
            // The selector is checked on the raising thread, and only matching beacons are queued
            // for adding.
            if (beaconSelector.BeaconSelector(item.Value))
            {
                _dispatcher.InvokeWithoutBlocking(
                    () =>
                    {
                        Add(new BeaconExplorerItem(item.Value));
                    });
            }
        }

        private readonly System.Windows.Threading.Dispatcher _dispatcher;

        private void BeaconRemoved(object sender, EventArgs<Beacon> item)
        {
            _dispatcher.InvokeWithoutBlocking(() =>
            {
                // Matches by reference on the Beacon instance. A beacon with no node, such as one
                // the selector rejected, finds nothing and the lambda returns.
                var child = Children.FirstOrDefault(i => (i as BeaconExplorerItem)?.Beacon == item.Value);
                if (child is null)
                    return;
                Children.Remove(child);
                // Disposing the removed node unhooks its Changed handler from the beacon.
                child.Dispose();
            });
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            TreeViewItemBase[] tempChildren;
            try
            {
                // The snapshot is taken on the dispatcher, after any queued add or remove, then
                // re-sorted by name and swapped back in.
                _dispatcher.InvokeWithoutBlocking(() =>
                {
                    tempChildren = Children.ToArray();
                    Children.Clear();
                    // Children that are not a BeaconExplorerItem get a null key and sort ahead of
                    // named beacons.
                    Children.AddRange(tempChildren.OrderBy(s => (s as BeaconExplorerItem)?.Beacon.Name));
                });
            }
            catch { }
        }

        public override void Dispose()
        {
            compattService.Added -= OnBeaconAdded;
            compattService.Removed -= BeaconRemoved;
            compattService.ConfigChanged -= OnConfigChanged;
        }
    }
}
