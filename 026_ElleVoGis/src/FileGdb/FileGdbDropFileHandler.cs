/*
 * Syncs GIS layers with dropped file geodatabases. Each dropped path ending in .gdb has its
 * feature classes read through FileGdbReader. These are paired with existing FileGdbLayers whose
 * stored path has the same last segment and whose feature class matches. Layers with no matching
 * class are removed, classes with no layer get a new layer, and matched layers get their path
 * updated and are reloaded. Failures are traced per file so one bad drop does not stop the rest,
 * and the returned task is already complete when the loop ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.Gis.Layers;
using ElleVo.Maps;

namespace ElleVo.Gis.FileGdb;

internal class FileGdbDropFileHandler : IMapFileDropHandler
{
    private readonly IGisLayerService _gisLayerService;

    [ImportingConstructor]
    public FileGdbDropFileHandler(IGisLayerService gisLayerService)
    {
        _gisLayerService = gisLayerService;
    }

    /// <summary>
    /// Stored paths are relative to the process's current directory, so the same folder resolves
    /// differently if the working directory changes.
    /// </summary>
    private static string GetRelativePath(string path)
    {
        string currentDirectory = Directory.GetCurrentDirectory();
        return FileHelpers.RelativePathTo(currentDirectory, path);
    }

    public Task ProcessFilesAsync(string[] files)
    {
        foreach (string file in files)
        {
            try
            {
                // Lowercasing makes ".GDB" and ".Gdb" match as well; any other extension is
                // skipped silently.
                if (Path.GetExtension(file).ToLowerInvariant() != ".gdb")
                {
                    continue;
                }

                string fileGdbFilename = Path.GetFileNameWithoutExtension(file);
                string fileGdbPath = GetRelativePath(file);
                // Only the last segment of the relative path is compared, so a database with the
                // same name in another folder still matches existing layers. For example,
                // "data\roads.gdb" and "old\roads.gdb" both give "roads.gdb".
                string fileGdbRelativeFilename = Path.GetFileName(fileGdbPath);

                List<FileGdbLayer> fileGdbLayers = _gisLayerService.GisLayers
                    .OfType<FileGdbLayer>()
                    .Where(i => Path.GetFileName(i.Config.FileGdbPath) == fileGdbRelativeFilename)
                    .ToList();

                // The first ToList finishes the reader's enumeration, which closes the geodatabase
                // and releases its file lock before any layer is changed. Pairs may have either
                // side null, and the three branches below cover those cases.
                foreach ((FeatureClassInfo featureClassInfo, FileGdbLayer layer) in FileGdbReader
                    .GetFeatureClasses(file)
                    .ToList()
                    .FullOuterJoin(fileGdbLayers, (i, o) => i.TableName == o.Config.FeatureClass)
                    .ToList())
                {
                    // A null feature class means the layer refers to a class no longer present in
                    // this database.
                    if (featureClassInfo == null)
                    {
                        // Remove existing layer
                        Trace.WriteLine(
                            $"Removing FileGDB GIS layer {layer.Config.FileGdbPath} {layer.Config.FeatureClass}");
                        _gisLayerService.Remove(layer);
                    }
                    else if (layer == null)
                    {
                        // Add new layer
                        IHorizontalCrs crs = Geodesy.Instance.AllAvailableHorizontalCrs
                                                 .FirstOrDefault(i => i.CrsCode == featureClassInfo.GeometrySRID)
                                             ?? Geodesy.Instance.Working;
                        // Leading backslashes of the table path are dropped, so "\Roads" becomes
                        // "Roads". The CRS above is the available CRS whose code equals the
                        // geometry SRID, falling back to the working CRS when none matches,
                        // including SRID 0.
                        string layerName = featureClassInfo.TableName.TrimStart('\\');

                        // Category joins the database name with up to three leading characters of
                        // the layer name, e.g. "city" and "Roads" give "city:Roa". Math.Min keeps
                        // Substring from failing for names shorter than three characters.
                        FileGdbLayerConfig layerConfig = new FileGdbLayerConfig
                        {
                            Id = Guid.NewGuid(),
                            FileGdbPath = fileGdbPath,
                            FeatureClass = featureClassInfo.TableName,
                            Name = layerName,
                            Category = string.Join(":", fileGdbFilename, layerName.Substring(0, Math.Min(3, layerName.Length))),
                            CrsId = crs.CrsCode,
                            GeometryType = featureClassInfo.GeometryType
                        };

                        FileGdbLayer newLayer = new(layerConfig);
                        try
                        {
                            // Initialization is queued on the thread pool and not awaited, so the
                            // layer is added to the service before its data source has loaded.
                            _ = Task.Run(() => newLayer.InitAsync());
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine($"Error initializing new GIS layer {ex.Message}");
                        }

                        Trace.WriteLine($"Adding new FileGDB GIS layer {layerConfig.FileGdbPath} {layerConfig.FeatureClass}");
                        _gisLayerService.Add(newLayer);
                    }
                    else
                    {
                        // Update existing layer
                        if (layer.Config.FileGdbPath != fileGdbPath)
                        {
                            // Filegdb path has changed
                            FileGdbLayerConfig newLayerConfig = new(layer.Config)
                            {
                                FileGdbPath = fileGdbPath
                            };
                            Trace.WriteLine(
                                $"Updating FileGDB GIS layer path {newLayerConfig.FileGdbPath} {newLayerConfig.FeatureClass}");
                            // UpdateConfig copies the config and, because the path differs, builds
                            // a new data source for it.
                            layer.UpdateConfig(newLayerConfig);
                        }

                        // Reload runs whether or not the path changed, so a re-dropped database is
                        // read again.
                        layer.ReloadLayer();
                        Trace.WriteLine(
                            $"Reloading FileGDB GIS layer {layer.Config.FileGdbPath} {layer.Config.FeatureClass}");
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error processing dropped FileGDB {file} {ex}");
            }
        }

        // All work above runs synchronously before this returns.
        return Task.CompletedTask;
    }
}
