/*
 * Builds an Infragistics ribbon tab from a TabData object. The header follows the data one way,
 * selection is bound both ways, and one ribbon group is built for each GroupData through
 * RibbonGroupEx. Changes to the data's group collection are mirrored by inserting, removing or
 * rebuilding groups. Index-based inserts rely on the tab's groups staying in the same order as the
 * collection.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using Infragistics.Windows.Ribbon;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class RibbonTabItemEx
    {
        private TabData tabData;

        public RibbonTabItemEx(TabData tabData)
        {
            if (tabData is null)
            {
                throw new ArgumentNullException();
            }

            this.tabData = tabData;

            this.tabData.GroupDataCollection.CollectionChanged += OnGroupDataCollectionCollectionChanged;

            this.RibbonTabItem.SetBinding(HeaderedContentControl.HeaderProperty, tabData, o => o.Header);

            // With TwoWay, selecting the tab in the ribbon writes IsSelected back to the TabData.
            this.RibbonTabItem.SetBinding(TabItem.IsSelectedProperty, tabData, o => o.IsSelected, BindingMode.TwoWay);

            this.AddRibbonGroups(tabData.GroupDataCollection);

        }

        public TabData TabData
        {
            get => tabData;
        }

        public RibbonTabItem RibbonTabItem { get; } = new RibbonTabItem();

        private void OnGroupDataCollectionCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddRibbonGroups(e.NewItems.Cast<GroupData>(),e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveRibbonGroups(e.OldItems.Cast<GroupData>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                // Replace and Move are ignored, so the ribbon keeps its groups until
                // individual Remove notifications arrive.
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset rebuilds from the current collection contents, because the event
                    // carries no list of items.
                    RibbonTabItem.RibbonGroups.Clear();
                    AddRibbonGroups(tabData.GroupDataCollection);
                    break;
            }
        }

        /// <summary>
        /// An index of -1, the default, appends every group. Otherwise groups are inserted at
        /// consecutive positions: two groups added at NewStartingIndex 2 land at positions 2 and 3.
        /// </summary>
        private void AddRibbonGroups(System.Collections.Generic.IEnumerable<GroupData> items, int newStartingIndex = -1)
        {
            if (newStartingIndex == -1)
            {
                items.Apply(i =>
                {
                    var ex = new RibbonGroupEx(i);
                    RibbonTabItem.RibbonGroups.Add(ex.RibbonGroup);
                });

                return;
            }

            foreach (var data in items)
            {
                RibbonTabItem.RibbonGroups.Insert(newStartingIndex, new RibbonGroupEx(data).RibbonGroup);
                newStartingIndex++;
            }

        }

        private void RemoveRibbonGroups(System.Collections.Generic.IEnumerable<GroupData> items)
        {
            foreach (var item in items)
            {

                // Groups carry their GroupData in Tag, so the match is by reference, and an item
                // with no matching group is skipped.
                var foundItem = this.RibbonTabItem.RibbonGroups.FirstOrDefault(i => i.Tag == item);
                if (foundItem != null)
                {
                    this.RibbonTabItem.RibbonGroups.Remove(foundItem);
                }
            }

        }
    }
}
