/*
 * Dialog screen with Add and Cancel buttons for adding a GeoTIFF or raster layer. It owns a fresh
 * config and shares that same object with a config view model that edits it. The screen counts as
 * valid and as changed only while the config's file name points to an existing file. Save and
 * revert do nothing, so the edits exist only in Config.
 */
namespace ElleVo.Gis.GeoTiff.ViewModels
{
    using ElleVo.Framework;
    using System.IO;

    internal sealed class AddGeoTiffMapViewModel : SaveableScreen
    {
        public AddGeoTiffMapViewModel()
            :base(DialogButtons.AddCancel)
        {
            this.DisplayName = "Add GeoTiff/Raster Image";
            this.Config = new GeoTiffLayerConfig();
            this.ConfigViewModel = new GeoTiffLayerConfigViewModel(this.Config);
        }

        public GeoTiffLayerConfig Config { get; }
        public GeoTiffLayerConfigViewModel ConfigViewModel { get; }

        public override bool IsValid()
        {
            // File.Exists resolves a relative name against the current working directory and
            // returns false for a null or empty name.
            return File.Exists(this.Config.FileName);
        }

        public override bool HasChanges()
        {
            return this.IsValid();
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }
    }
}
