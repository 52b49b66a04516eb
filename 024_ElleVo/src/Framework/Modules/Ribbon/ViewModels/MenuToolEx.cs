/*
 * Builds an Infragistics MenuTool from MenuData and mirrors the data's ControlDataCollection into
 * the menu's Items. Each supported control data type is wrapped by its matching tool wrapper, and
 * a nested MenuData builds a nested MenuToolEx recursively. Assigning MenuData clears and rebuilds
 * the bindings, adds the current children and attaches the collection's change handler. Later
 * adds, removes and resets go through AddItems, RemoveItems and ClearItems. Removal finds a tool
 * by comparing its Tag with the removed data object by reference.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Infragistics.Windows.Ribbon;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class MenuToolEx
    {
        private MenuData? menuData;

        public MenuTool MenuTool { get; } = new MenuTool();

        public MenuToolEx(MenuData menuData)
        {
            MenuData = menuData;
            // This runs after the setter, so Tag holds the data the bindings were made against.
            MenuTool.Tag = MenuData;
        }

        public MenuData? MenuData
        {
            get => menuData;
            set
            {
                // Assigning the same instance again returns here, so the bindings and the
                // collection handler are not set up a second time.
                if (ReferenceEquals(menuData, value))
                {
                    return;
                }

                // Drops the bindings to the previous data before binding to the new one.
                BindingOperations.ClearAllBindings(MenuTool);

                menuData = value;

                MenuTool.Id = menuData.Id;

                MenuTool.SetBinding(MenuTool.CaptionProperty, MenuData, o => o.Label);
                MenuTool.SetBinding(MenuTool.KeyTipProperty, MenuData, o => o.KeyTip);
                MenuTool.SetBinding(MenuTool.SmallImageProperty, MenuData, o => o.SmallImageSource);
                MenuTool.SetBinding(MenuTool.LargeImageProperty, MenuData, o => o.LargeImageSource);
                MenuTool.SetBinding(MenuTool.UseLargeImagesProperty, MenuData, o => o.UseLargeImages);
                MenuTool.SetBinding(MenuTool.CommandProperty, MenuData, o => o.Command);
                MenuTool.SetBinding(MenuTool.CommandParameterProperty, MenuData, o => o.CommandParameter);
                MenuTool.SetBinding(MenuTool.IdProperty, MenuData, o => o.Id);
                MenuTool.SetBinding(MenuTool.IsQatCommonToolProperty, MenuData, o => o.IsQatCommonTool);
                MenuTool.SetBinding(MenuTool.ToolTipProperty, MenuData, o => o.ToolTipTitle);

                // Children already in the collection are added before subscribing, so the handler
                // only receives changes made later.
                AddItems(MenuData.ControlDataCollection);

                MenuData.ControlDataCollection.CollectionChanged += OnControlDataCollectionCollectionChanged;
            }
        }

        private void AddItems(IEnumerable<ControlData> items)
        {
            foreach (var item in items)
            {
                // The first matching case wins, so a type that derives from an earlier case's type
                // is built as that earlier type. Items matching no case are skipped.
                switch (item)
                {
                    case ButtonData buttonData:
                        {
                            var buttonToolEx = new ButtonToolEx(buttonData);
                            MenuTool.Items.Add(buttonToolEx.ButtonTool);
                            break;
                        }
                    case RadioButtonToolData radioButtonToolData:
                        {
                            var radioButtonToolEx = new RadioButtonToolEx(radioButtonToolData);
                            MenuTool.Items.Add(radioButtonToolEx.RadioButtonTool);
                            break;
                        }
                    case ToggleButtonData toggleButtonData:
                        {
                            var toggleButtonToolEx = new ToggleButtonToolEx(toggleButtonData);
                            MenuTool.Items.Add(toggleButtonToolEx.ToggleButtonTool);
                            break;
                        }
                    case MenuData subMenuData:
                        {
                            // The nested wrapper subscribes to its own collection, so changes
                            // deeper in the tree update the nested MenuTool.
                            var menuToolEx = new MenuToolEx(subMenuData);
                            MenuTool.Items.Add(menuToolEx.MenuTool);
                            break;
                        }
                    // A gallery is placed inside an extra submenu captioned with the item's label.
                    // That submenu's Tag is never set, so RemoveItems finds it through the GalleryTool it holds.
                    case GalleryDataIg galleryData:
                        {
                            var subMenu = new MenuTool();

                            // The caption is copied once, not bound, so later label changes do not
                            // reach this submenu.
                            subMenu.Caption = item.Label;


                            var galleryToolEx = new GalleryToolEx(galleryData);

                            subMenu.Items.Add(galleryToolEx.GalleryTool);

                            MenuTool.Items.Add(subMenu);
                            break;
                        }
                    case ComboBoxData comboBoxData:
                        {
                            var comboEditorToolEx = new ComboEditorToolEx(comboBoxData);
                            MenuTool.Items.Add(comboEditorToolEx.ComboEditorTool);
                            break;
                        }
                }
            }

        }

        private void RemoveItems(IEnumerable<ControlData> items)
        {
            foreach (var item in items)
            {
                // Stays null when the item's type matches no case or no tool of that type carries
                // it in Tag.
                object? existingTool = null;
                switch (item)
                {
                    case ButtonData buttonData:
                        {
                            // OfType restricts the search to tools of the type AddItems created
                            // for this data type.
                            existingTool = MenuTool.Items.OfType<ButtonTool>().FirstOrDefault(i => i.Tag == buttonData);
                            break;
                        }
                    case RadioButtonToolData radioButtonToolData:
                        {
                            existingTool = MenuTool.Items.OfType<RadioButtonTool>().FirstOrDefault(i => i.Tag == radioButtonToolData);
                            break;
                        }
                    case ToggleButtonData toggleButtonData:
                        {
                            existingTool = MenuTool.Items.OfType<ToggleButtonTool>().FirstOrDefault(i => i.Tag == toggleButtonData);
                            break;
                        }
                    case MenuData subMenuData:
                        {
                            // Gallery submenus are also MenuTools, but their Tag is unset, so they
                            // cannot match a MenuData here.
                            existingTool = MenuTool.Items.OfType<MenuTool>().FirstOrDefault(i => i.Tag == subMenuData);
                            break;
                        }
                    case GalleryDataIg galleryData:
                        {
                            // Selects the first submenu holding a GalleryTool tagged with this
                            // data; removing that submenu removes the gallery with it.
                            existingTool = MenuTool.Items.OfType<MenuTool>().FirstOrDefault(m => m.Items.OfType<GalleryTool>().Any(i => i.Tag == galleryData));
                            break;
                        }
                    case ComboBoxData comboBoxData:
                        {
                            existingTool = MenuTool.Items.OfType<ComboEditorTool>().FirstOrDefault(i => i.Tag == comboBoxData);
                            break;
                        }
                }

                // A data item with no matching tool is skipped without error.
                if (existingTool != null)
                {
                    MenuTool.Items.Remove(existingTool);
                }
            }
        }

        private void OnControlDataCollectionCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // NewItems may hold several items; each goes through the same type switch used
                    // during construction.
                    AddItems(e.NewItems!.Cast<ControlData>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems!.Cast<ControlData>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ClearItems();
                    break;
                // Replace and Move changes leave the menu's items unchanged.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        private void ClearItems()
        {
            // Removes every tool in the menu, including gallery submenus; nothing is re-added from
            // the collection here.
            MenuTool.Items.Clear();
        }
    }
}
