/*
 * Builds an Infragistics ribbon group from a GroupData object and keeps the group's tools in step
 * with its control collection. The constructor binds the caption, key tip, image, id and tooltip,
 * adds a dialog launcher when one is given, creates a tool for each existing control, and then
 * listens for collection changes. Each control goes through its matching tool wrapper, and only
 * the wrapper's tool is kept in the group. Removal later finds that tool again by comparing its
 * Tag with the removed data object by reference.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Ribbon;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class RibbonGroupEx
    {
        public RibbonGroupEx()
        {
        }

        public RibbonGroupEx(GroupData groupData)
        {
            if (groupData is null)
            {
                throw new ArgumentNullException();
            }

            // The group's Tag is the GroupData, which lets the tab wrapper find and remove this
            // group by reference.
            this.GroupData = groupData;
            RibbonGroup.Tag = GroupData;

            RibbonGroup.SetBinding(RibbonGroup.CaptionProperty, GroupData, o => o.Label);

            RibbonGroup.SetBinding(RibbonGroup.KeyTipProperty, GroupData, o => o.KeyTip);

            RibbonGroup.SetBinding(RibbonGroup.SmallImageProperty, GroupData, o => o.SmallImageSource);

            RibbonGroup.SetBinding(RibbonGroup.IdProperty, GroupData, o => o.Id);

            RibbonGroup.SetBinding(FrameworkElement.ToolTipProperty, GroupData, o => o.ToolTipTitle);

            if (GroupData.DialogBoxLauncherTool != null)
            {
                // Only the launcher's ButtonTool is kept; the wrapper object itself is not stored.
                var dialogLauncherToolEx = new ButtonToolEx(GroupData.DialogBoxLauncherTool);
                this.RibbonGroup.DialogBoxLauncherTool = dialogLauncherToolEx.ButtonTool;
            }

            AddItems(GroupData.ControlDataCollection);
            // The subscription keeps this wrapper reachable from the collection for as long as the
            // collection lives, even though the tab wrapper keeps only the RibbonGroup.
            GroupData.ControlDataCollection.CollectionChanged += OnControlDataCollectionCollectionChanged;
        }

        public GroupData GroupData { get; }

        public RibbonGroup RibbonGroup { get; } = new RibbonGroup();

        private void OnControlDataCollectionCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Add and Remove act on the items named in the event, while Reset empties the group's
            // items.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems.Cast<ControlData>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems.Cast<ControlData>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ClearItems();
                    break;
            }
        }

        /// <summary>
        /// New tools are appended at the end of the group's items, regardless of where the data was
        /// inserted in the collection. A ControlData of any type not matched below produces no
        /// tool.
        /// </summary>
        private void AddItems(System.Collections.Generic.IEnumerable<ControlData> items)
        {
            foreach (var item in items)
            {
                switch (item)
                {
                    // The type pattern takes the first case that matches, so a data object is
                    // handled by the first listed type it is an instance of.
                    case ButtonData data:

                        var buttonToolEx = new ButtonToolEx(data);

                        this.RibbonGroup.Items.Add(buttonToolEx.ButtonTool);
                        break;
                    case ToggleButtonData toggleButtonData:
                        var toggleButtonToolEx = new ToggleButtonToolEx(toggleButtonData);

                        this.RibbonGroup.Items.Add(toggleButtonToolEx.ToggleButtonTool);
                        break;
                    case MenuData menuToolData:
                        var menuToolEx = new MenuToolEx(menuToolData);

                        this.RibbonGroup.Items.Add(menuToolEx.MenuTool);
                        break;
                    case GalleryDataIg galleryData:

                        var galleryToolEx = new GalleryToolEx(galleryData);

                        // A gallery is not added directly. It is placed inside a new MenuTool
                        // whose caption is copied once from the label, so later label changes do
                        // not reach that caption.
                        var menuToolGallery = new MenuTool { Caption = item.Label };
                        menuToolGallery.Items.Add(galleryToolEx.GalleryTool);
                        this.RibbonGroup.Items.Add(menuToolGallery);
                        break;
                    case ComboBoxData comboBoxData:
                        var comboEditorTool = new ComboEditorToolEx(comboBoxData);
                        this.RibbonGroup.Items.Add(comboEditorTool.ComboEditorTool);
                        break;
                }
            }
        }

        /// <summary>
        /// Each removed data object is looked up among tools of its matching tool type, and an item
        /// with no matching tool is skipped.
        /// </summary>
        private void RemoveItems(System.Collections.Generic.IEnumerable<ControlData> items)
        {
            foreach (var item in items)
            {
                object foundItem;
                switch (item)
                {
                    case ButtonData buttonData:
                        foundItem = this.RibbonGroup.Items.OfType<ButtonTool>()
                            .FirstOrDefault(i => i.Tag == buttonData);
                        break;
                    case ToggleButtonData toggleButtonData:

                        foundItem = this.RibbonGroup.Items.OfType<ToggleButtonTool>()
                            .FirstOrDefault(i => i.Tag == toggleButtonData);
                        break;
                    case GalleryDataIg galleryData:

                        // The group holds the wrapping MenuTool rather than the GalleryTool, so
                        // the menu that contains the gallery is looked up.
                        foundItem = this.RibbonGroup.Items.OfType<MenuTool>()
                            .FirstOrDefault(m => m.Items.OfType<GalleryTool>().Any(g => g.Tag == galleryData));

                        break;
                    case ComboBoxData comboBoxData:

                        foundItem = this.RibbonGroup.Items.OfType<ComboEditorTool>()
                            .FirstOrDefault(i => i.Tag == comboBoxData);
                        break;

                    // The MenuTool that wraps a gallery gets no Tag here, so it cannot match a
                    // menu data object.
                    case MenuData menuData:

                        foundItem = this.RibbonGroup.Items.OfType<MenuTool>()
                            .FirstOrDefault(i => i.Tag == menuData);
                        break;

                    // Other types have no lookup, so their tools stay in the group
                    // when removed.
                    default:
                        foundItem = null;
                        break;
                }

                if (foundItem != null)
                {
                    this.RibbonGroup.Items.Remove(foundItem);
                }
            }
        }

        private void ClearItems()
        {
            this.RibbonGroup.Items.Clear();
        }
    }
}
