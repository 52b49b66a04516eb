/*
 * Shows a contextual tab group whose caption and visibility come from a ContextualTabGroupData and
 * whose Tabs follow its TabDataCollection. Each TabData becomes a tab built by RibbonTabItemEx,
 * and the tabItems list pairs every data object with its tab so removals can find the exact tab.
 * Collection events add, remove or rebuild tabs through those two helpers.
 */
#region .NET Using Directives
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Infragistics.Windows.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Common.Extensions;
using System.Windows.Data;
#endregion

#region 3rd-Party Using Directives
#endregion

#region ElleVo Using Directives
#endregion

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class ContextualTabGroupEx : Infragistics.Windows.Ribbon.ContextualTabGroup
    {
        private ContextualTabGroupData contextualTabGroupData;
        /// <summary>
        /// Pairs are kept in insertion order; a TabData added twice gets two pairs, and each
        /// removal of it drops only the first.
        /// </summary>
        private readonly List<Tuple<TabData, RibbonTabItem>> tabItems = new List<Tuple<TabData, RibbonTabItem>>();

        public ContextualTabGroupEx(ContextualTabGroupData contextualTabGroupData)
        {
            if (contextualTabGroupData == null)
            {
                throw new ArgumentNullException();
            }

            this.contextualTabGroupData = contextualTabGroupData;
            contextualTabGroupData.TabDataCollection.CollectionChanged += OnTabDataCollectionCollectionChanged;
            this.SetBinding(CaptionProperty, contextualTabGroupData, o => o.Header);
            // Two-way, so a visibility change made on the group is written back to the data.
            this.SetBinding(IsVisibleProperty, contextualTabGroupData, o => o.IsVisible, BindingMode.TwoWay);

            AddRibbonGroups(contextualTabGroupData.TabDataCollection);
        }

        public ContextualTabGroupData ContextualTabGroupData => contextualTabGroupData;

        private void OnTabDataCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Additions add tabs, removals and replacements update them, resets rebuild them;
            // moves leave existing tabs in place.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddRibbonGroups(e.NewItems.Cast<TabData>());
                    break;

                case NotifyCollectionChangedAction.Remove:
                    RemoveRibbonGroups(e.OldItems.Cast<TabData>());
                    break;

                case NotifyCollectionChangedAction.Replace:
                    RemoveRibbonGroups(e.OldItems.Cast<TabData>());
                    AddRibbonGroups(e.NewItems.Cast<TabData>());
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // The ToList snapshot is needed because RemoveRibbonGroups removes from
                    // tabItems while iterating; enumerating the lazy Select directly would throw
                    // on the modified list.
                    RemoveRibbonGroups(tabItems.Select(t => t.Item1).ToList());
                    // Reset events carry no item lists, so the tabs are rebuilt from the
                    // collection's current contents.
                    AddRibbonGroups(contextualTabGroupData.TabDataCollection);
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                default:
                    break;
            }
        }

        private void AddRibbonGroups(IEnumerable<TabData> items)
        {
            // Caliburn.Micro's Apply runs the action for each data item; new tabs are appended at
            // the end regardless of the insertion index.
            items.Apply(i =>
            {
                var tab = new RibbonTabItemEx(i).RibbonTabItem;
                tabItems.Add(new Tuple<TabData, RibbonTabItem>(i, tab));
                Tabs.Add(tab);
            });
        }

        private void RemoveRibbonGroups(IEnumerable<TabData> items)
        {
            foreach (var item in items)
            {
                // Matching is by reference, so data not tracked here, or an equal but distinct
                // object, is skipped.
                var entry = tabItems.FirstOrDefault(t => ReferenceEquals(t.Item1, item));
                if (entry != null)
                {
                    tabItems.Remove(entry);
                    Tabs.Remove(entry.Item2);
                }
            }
        }
    }
}
