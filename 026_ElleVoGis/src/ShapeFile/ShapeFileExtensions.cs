/*
 * Turns a set of file paths into shape file layers. Each path is filtered to .shp files and
 * skipped if a layer already uses the same relative path. Otherwise a modal CRS picker opens,
 * seeded with the .prj text, and only a confirmed dialog creates and adds a layer. The work runs
 * synchronously and the returned task is already complete.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Gis.Layers;
using ElleVo.Gis.Layers.ViewModels;

namespace ElleVo.Gis.ShapeFile
{
    internal static class ShapeFileExtensions
    {
        private static string GetRelativePath(string path)
        {
            return FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), path);
        }

        public static Task TryAddShapeFilesAsync(this IGisLayerService gisLayerService, IEnumerable<string> fileNames)
        {
            foreach (var fileName in fileNames)
            {
                try
                {
                    // The extension is lowercased first, so Roads.SHP is accepted. Any exception
                    // for one file skips that file and the loop continues with the next.
                    if (Path.GetExtension(fileName).ToLowerInvariant() != ".shp") continue;

                    var relativeFilePath = GetRelativePath(fileName);
                    // Duplicate detection compares the stored relative path ignoring case, so
                    // adding the same file twice yields one layer.
                    var existingFile = gisLayerService.GisLayers.OfType<ShapeFileLayer>().FirstOrDefault(i => string.Equals(i.Config.FileName, relativeFilePath, System.StringComparison.InvariantCultureIgnoreCase));
                    if (existingFile != null) continue;

                    var projFromProjFile = ShapeFileLayer.ParseProjection(fileName);
                    var crsViewModel = new SelectCrsViewModel(projFromProjFile);

                    var dialogResult = DialogHelper.ShowDialog(crsViewModel, settings: new Dictionary<string, object>()
                    {
                        { "ShowInTaskbar", false },
                        {"SizeToContent", SizeToContent.Height},
                        {"Width", 350},
                        { "ResizeMode", ResizeMode.CanResize },
                        { "Owner", Application.Current.MainWindow }
                    });
                    // A null or false dialog result skips this file without adding anything.
                    if (!dialogResult.HasValue || dialogResult.Value == false) continue;

                    var layerName = Path.GetFileNameWithoutExtension(fileName);

                    // The layer name is the file name without its extension, for example Roads for
                    // Roads.shp. CrsId comes from the CRS picked in the dialog rather than from
                    // the .prj directly.
                    var layerConfig = new ShapeFileLayerConfig()
                    {
                        Id = System.Guid.NewGuid(),
                        FileName = relativeFilePath,
                        Name = layerName,
                        CrsId = crsViewModel.HorizontalCrs.CrsCode
                    };

                    var layer = new ShapeFileLayer(layerConfig);
                    gisLayerService.Add(layer);
                }
                catch
                {

                }
            }

            return Task.CompletedTask;
        }
    }
}
