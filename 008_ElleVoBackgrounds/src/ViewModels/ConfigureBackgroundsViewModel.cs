/*
 * Holds one child dialog for the selected background and forwards HasChanges, SaveChanges and
 * RevertChanges only to it. Selecting another background replaces the child, so unsaved edits to
 * the previous one are discarded. The list is read live from the service, and the selection is
 * repaired whenever the service raises ItemAdded or ItemRemoved. Those handlers are attached in
 * the constructor and detached when the screen closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Backgrounds.Models;
using ElleVo.Common.Events;
using ElleVo.Framework;
using Microsoft.Win32;

namespace ElleVo.Backgrounds.ViewModels
{
    /// <summary>
    /// Lists the backgrounds of the service, adds drawings to it and removes them, and edits the
    /// selected one.
    /// </summary>
    internal class ConfigureBackgroundsViewModel : SaveableScreen
    {
        private readonly IMapBackgroundService mapBackgroundService;
        private Background selectedBackground;
        private ConfigureBackgroundViewModel selectedBackgroundViewModel;

        public ConfigureBackgroundsViewModel(IMapBackgroundService mapBackgroundService, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel)
            : base(buttons)
        {
            this.mapBackgroundService = mapBackgroundService ?? throw new ArgumentNullException(nameof(mapBackgroundService));
            DisplayName = LocalizedResources.Strings.Backgrounds;
            // The first background, or null when there are none, is selected before the handlers
            // are attached.
            SelectedBackground = Backgrounds.FirstOrDefault();
            mapBackgroundService.ItemAdded += OnBackgroundsChanged;
            mapBackgroundService.ItemRemoved += OnBackgroundsChanged;
        }

        public IEnumerable<Background> Backgrounds => mapBackgroundService.Backgrounds;

        public Background SelectedBackground
        {
            get => selectedBackground;
            set
            {
                selectedBackground = value;
                // Matched in order, so the ShapeFileBackground case must stay ahead of the default
                // one. The child gets no buttons of its own, since this screen's buttons drive it
                // through the forwarding methods below.
                SelectedBackgroundViewModel = value switch
                {
                    null => null,
                    ShapeFileBackground shapeFile => new ConfigureShapeFileBackgroundViewModel(shapeFile, DialogButtons.None),
                    _ => new ConfigureBackgroundViewModel(value, DialogButtons.None),
                };
                NotifyOfPropertyChange(() => SelectedBackground);
                // CanRemoveBackground depends on the selection, so its change is raised here as
                // well.
                NotifyOfPropertyChange(() => CanRemoveBackground);
            }
        }

        public ConfigureBackgroundViewModel SelectedBackgroundViewModel
        {
            get => selectedBackgroundViewModel;
            private set
            {
                selectedBackgroundViewModel = value;
                NotifyOfPropertyChange(() => SelectedBackgroundViewModel);
            }
        }

        public void AddBackground()
        {
            var dialog = new OpenFileDialog
            {
                Title = LocalizedResources.Strings.Backgrounds,
                Filter = "All Background File Types (*.dwg,*.dxf)|*.dwg;*.dxf",
                CheckFileExists = true,
                Multiselect = true,
            };
            // ShowDialog returns a nullable bool; only true continues, and cancel or null returns.
            if (dialog.ShowDialog() != true)
                return;

            foreach (var fileName in dialog.FileNames)
            {
                // Each accepted file raises ItemAdded, so OnBackgroundsChanged runs once per file.
                mapBackgroundService.AddFile(fileName);
            }
        }

        public bool CanRemoveBackground => SelectedBackground != null;

        public void RemoveBackground()
        {
            // RemoveItem raises ItemRemoved, and OnBackgroundsChanged then moves the selection.
            if (SelectedBackground != null)
                mapBackgroundService.RemoveItem(SelectedBackground);
        }

        /// <summary>
        /// For example, with A, B and C listed and B selected, removing B selects A. An addition
        /// keeps the selection if it is still listed. With nothing selected, Contains(null) is
        /// false, so the first background, if any, becomes selected.
        /// </summary>
        private void OnBackgroundsChanged(object sender, EventArgs<Background> e)
        {
            NotifyOfPropertyChange(() => Backgrounds);
            if (!Backgrounds.Contains(SelectedBackground))
                SelectedBackground = Backgrounds.FirstOrDefault();
        }

        /// <summary>
        /// With nothing selected there is never anything to save.
        /// </summary>
        public override bool HasChanges() => SelectedBackgroundViewModel?.HasChanges() ?? false;

        public override void SaveChanges() => SelectedBackgroundViewModel?.SaveChanges();

        public override void RevertChanges() => SelectedBackgroundViewModel?.RevertChanges();

        protected override void OnDeactivate(bool close)
        {
            // Only a real close detaches the handlers; a deactivation without closing keeps the
            // list in step for when the screen returns.
            if (close)
            {
                mapBackgroundService.ItemAdded -= OnBackgroundsChanged;
                mapBackgroundService.ItemRemoved -= OnBackgroundsChanged;
            }

            base.OnDeactivate(close);
        }
    }
}
