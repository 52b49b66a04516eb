/*
 * Wraps an Infragistics ApplicationMenu and keeps its Items in step with the ControlDataCollection
 * of an ApplicationMenuData. The constructor binds the menu's caption, key tip, image and id, adds
 * a tool for every existing entry, then listens for collection changes. Additions build a ribbon
 * tool from each entry's data type, removals look up the tool whose Tag is that same data object,
 * and a reset empties the menu. Removal relies on the tool's Tag, which ButtonToolEx,
 * ComboEditorToolEx and the gallery branch set to the data object.
 */
#region .NET Using Directives
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using Infragistics.Windows.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using System.Linq;
using System.Windows.Controls;
using ElleVo.Common.Extensions;

#endregion

#region 3rd-Party Using Directives
#endregion

#region ElleVo Using Directives
#endregion

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class ApplicationMenuEx
    {
        public ApplicationMenu ApplicationMenu { get; } = new ApplicationMenu();

        public ApplicationMenuEx(ApplicationMenuData applicationMenuData)
        {
            // A null data object is rejected before anything is bound or subscribed.
            if (applicationMenuData == null)
            {
                throw new System.ArgumentNullException();
            }

            ApplicationMenuData = applicationMenuData;

            ApplicationMenu.SetBinding(RibbonGroup.CaptionProperty, ApplicationMenuData, o => o.Label);
            ApplicationMenu.SetBinding(RibbonGroup.KeyTipProperty, ApplicationMenuData, o => o.KeyTip);
            ApplicationMenu.SetBinding(RibbonGroup.SmallImageProperty, ApplicationMenuData, o => o.SmallImageSource);
            ApplicationMenu.SetBinding(RibbonGroup.IdProperty, ApplicationMenuData, o => o.Id);

            // Existing entries are added once here; later changes arrive only through the handler
            // attached next.
            AddItems(ApplicationMenuData.ControlDataCollection);

            ApplicationMenuData.ControlDataCollection.CollectionChanged += OnControlDataCollectionCollectionChanged;
        }

        public ApplicationMenuData ApplicationMenuData { get; }

        private void AddItems(IEnumerable<ControlData> items)
        {
            // Branches are tried in order and the first matching type wins; an entry of any type
            // not listed produces no menu item.
            foreach (ControlData item in items)
            {

                if (item is ButtonData buttonData)
                {
                    ApplicationMenu.Items.Add(new ButtonToolEx(buttonData).ButtonTool);
                }
                else if (item is SeparatorToolData separatorToolData)
                {
                    ApplicationMenu.Items.Add(new SeparatorToolEx(separatorToolData).SeparatorTool);
                }
                else if (item is MenuData menuData)
                {
                    ApplicationMenu.Items.Add(new MenuToolEx(menuData).MenuTool);
                }
                else if (item is ToggleButtonData toggleButtonData)
                {
                    ApplicationMenu.Items.Add(new ToggleButtonToolEx(toggleButtonData).ToggleButtonTool);
                }
                else if (item is GalleryDataIg gallery)
                {
                    // A gallery is nested inside a MenuTool whose caption is copied once from the
                    // label rather than bound, and whose Tag holds the gallery so RemoveItems can
                    // find this wrapper.
                    var menuTool = new MenuTool { Caption = item.Label, Tag = gallery };
                    menuTool.Items.Add(new GalleryToolEx(item as GalleryDataIg).GalleryData);
                    ApplicationMenu.Items.Add(menuTool);
                }
                else if (item is ComboBoxData comboBox)
                {
                    ApplicationMenu.Items.Add(new ComboEditorToolEx(comboBox).ComboEditorTool);
                }
            }
        }

        private void RemoveItems(IEnumerable<ControlData> items)
        {
            foreach (ControlData item in items)
            {
                // Each data type selects the tool type to search, then the first item whose Tag is
                // the same instance, compared by reference because Tag is typed object; a gallery
                // is searched among MenuTools, where the Tag keeps it apart from MenuData entries.
                // Unlisted types yield null and nothing is removed.
                object comboEditorTool = item switch
                {
                    ButtonData buttonData => ApplicationMenu.Items.OfType<ButtonTool>().FirstOrDefault(i => i.Tag == buttonData),
                    SeparatorToolData separatorToolData => ApplicationMenu.Items.OfType<SeparatorTool>().FirstOrDefault(i => i.Tag == separatorToolData),
                    MenuData menuData => ApplicationMenu.Items.OfType<MenuTool>().FirstOrDefault(i => i.Tag == menuData),
                    ToggleButtonData toggleButtonData => ApplicationMenu.Items.OfType<ToggleButtonTool>().FirstOrDefault(i => i.Tag == toggleButtonData),
                    GalleryDataIg gallery => ApplicationMenu.Items.OfType<MenuTool>().FirstOrDefault(i => i.Tag == gallery),
                    ComboBoxData comboBox => ApplicationMenu.Items.OfType<ComboEditorTool>().FirstOrDefault(i => i.Tag == comboBox),
                    _ => null,
                };
                if (comboEditorTool != null)
                {
                    ApplicationMenu.Items.Remove(comboEditorTool);
                }
            }
        }

        /// <summary>
        /// New tools are appended at the end whatever the insertion index. Replace and Move are
        /// ignored, so a replaced entry keeps its old tool and moved entries keep their old
        /// position in the menu.
        /// </summary>
        private void OnControlDataCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems.Cast<ControlData>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems.Cast<ControlData>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A reset only empties the menu; the collection is not read again, so entries
                    // still present after the reset are not shown.
                    ClearItems();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        private void ClearItems()
        {
            ApplicationMenu.Items.Clear();
        }
    }
}
