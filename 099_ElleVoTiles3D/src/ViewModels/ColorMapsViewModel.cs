/*
 * List screen for editing colour maps with add and remove buttons. One AvailableBrushes collection
 * is built from ColormapBrush.ColormapBrushTypeOptions and shared by every row view model. Add
 * appends a row for a new config with a fresh Guid. Remove drops the selected row, and OkAsync
 * closes the screen with a true result.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Tiles3D.ViewModels
{
    internal class ColorMapsViewModel : Screen, IAddRemove
    {
        private ColorMapViewModel _selectedItem;

        public ColorMapsViewModel(IEnumerable<ColorMapConfig> colorMaps)
        {
            this.DisplayName = "Color Map Config";
            // The buttons view model receives this instance and calls back into the CanAdd/Add and
            // CanRemove/Remove pairs below.
            this.AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            this.AvailableBrushes = new BindableCollection<Tuple<ColormapBrushType, string>>(ColormapBrush.ColormapBrushTypeOptions);
            // AvailableBrushes must be assigned before this line, because each row receives that
            // same collection.
            this.Items = new BindableCollection<ColorMapViewModel>(colorMaps.Select(i => new ColorMapViewModel(i, AvailableBrushes)));
        }

        public BindableCollection<Tuple<ColormapBrushType, string>> AvailableBrushes { get; }

        public BindableCollection<ColorMapViewModel> Items { get; }

        public ColorMapViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Notifies even when the same item is set again.
                _selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Removal is only possible while a row is selected.
        /// </summary>
        public bool CanRemove()
        {
            return SelectedItem != null;
        }

        public void Remove()
        {
            Items.Remove(SelectedItem);
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // A new Guid gives the added map an Id that differs from the existing ones.
            var dialogViewModel = new ColorMapViewModel(new ColorMapConfig(Guid.NewGuid()), AvailableBrushes);
            Items.Add(dialogViewModel);
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }

        public Task OkAsync()
        {
            this.TryClose(true);
            return Task.CompletedTask;
        }

    }

}
