/*
 * Explorer leaf for one offset location, labelled with its name and shown with the sensor icon. It
 * subscribes to the location's ConfigChanged so the label follows renames. Dispose sets the
 * location to null, which removes that handler.
 */
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Vehicles.Models;
using System;

namespace ElleVo.Vehicles.ViewModels
{
    public class OffsetLocationExplorerItem : Modules.Explorer.Models.ExplorerItem
    {
        private OffsetLocation offsetLocation;

        /// <summary>
        /// The base call reads offsetLocation.Name, so a null location fails here; the label starts
        /// as the name at creation time.
        /// </summary>
        public OffsetLocationExplorerItem(OffsetLocation offsetLocation) : base(offsetLocation.Name)
        {
            OffsetLocation = offsetLocation;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.SensorEye);
        }

        public OffsetLocation OffsetLocation
        {
            get => offsetLocation;
            private set
            {
                // Reassigning the same location is ignored, so ConfigChanged is never subscribed
                // twice.
                if (offsetLocation != value)
                {
                    if (offsetLocation != null)
                    {
                        offsetLocation.ConfigChanged -= OnOffsetConfigChanged;
                    }
                    offsetLocation = value;
                    if (offsetLocation != null)
                    {
                        offsetLocation.ConfigChanged += OnOffsetConfigChanged;
                    }
                }
            }
        }

        private void OnOffsetConfigChanged(object sender, EventArgs e)
        {
            // Only a changed name updates DisplayName. Other configuration changes, and senders
            // that are not an OffsetLocation, leave the label unchanged.
            if (sender is OffsetLocation && DisplayName != (sender as OffsetLocation).Name)
            {
                // This fires the PropertyChanged event which notifies the GUI
                DisplayName = (sender as OffsetLocation).Name;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Setting the location to null unsubscribes from ConfigChanged.
            OffsetLocation = null;
        }
    }

}
