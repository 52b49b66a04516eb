/*
 * Shows a crane's body, boom and sheave lines as child layers of a Maps3DX group layer created for
 * that crane. The constructor adds the crane's group layer under the parent and starts loading the
 * body and then the boom as model layers. Tube layers are created only by LoadLineModels, which
 * runs from OnConfigChanged. State events only mark the layer dirty; Update then applies the
 * latest positions in one pass and clears the flag. Dispose unsubscribes from the crane and
 * disposes the group layer.
 */
namespace ElleVo.Cranes.ViewModels;

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Threading;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Cranes.Models;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.Geodetics.Extensions;

using Length = Common.Units.Length;

internal class CraneMap3DxLayer : IUpdateable3DxMapItem, IDisposable
{
    static TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(1000);

    private readonly GroupLayer parentGroupLayer;
    /// <summary>
    /// Per-crane group under the parent, named after the crane; its child layers hold the body,
    /// boom and tubes.
    /// </summary>
    private GroupLayer craneGroupLayer;
    private readonly Crane crane;
    private readonly Dispatcher dispatcher;

    private DataLayer? craneLayer;
    private string? craneModelFile;

    private DataLayer? craneBoomLayer;
    private string? craneBoomModelFile;

    /// <summary>
    /// Tube layers keyed by sheave id, so Update can match each current sheave to its tube.
    /// </summary>
    private Dictionary<Guid,DataLayer> tubeLayers;

    private TimeSpan? lastUpdateTime;
    /// <summary>
    /// Set by each state change and cleared at the end of Update, so many changes between Updates
    /// cost one redraw.
    /// </summary>
    private bool isDirty;

    public CraneMap3DxLayer(Crane crane, GroupLayer layer)
    {
        if (crane == null)
        {
            throw new ArgumentNullException(nameof(crane));
        }

        dispatcher = Dispatcher.CurrentDispatcher;

        this.parentGroupLayer = layer;
        this.crane = crane;
        this.craneGroupLayer = this.parentGroupLayer.AddChildGroupLayer(crane.Id, crane.Name);

        tubeLayers = new Dictionary<Guid,DataLayer>();

        // The returned task is not awaited, so loading continues after the constructor returns;
        // Update skips each layer until it is assigned.
        LoadModels();

        crane.StateChanged += OnStateChanged;
        crane.ConfigChanged += this.OnConfigChanged;
    }

    /// <summary>
    /// The boom starts loading only after the body's layer has been added.
    /// </summary>
    private async Task LoadModels()
    {
        await LoadCraneModel();
        await LoadBoomModel();
    }

    private async Task LoadCraneModel()
    {
        string filePath = crane.BodyVisual.Model3DFile;
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        if (File.Exists(filePath))
        {
            // The body is placed at the crane's current pose from GetCranePosition.
            this.craneLayer = await this.craneGroupLayer.AddModelChildLayerAsync(crane.Id,
                crane.Name,
                crane.BodyVisual.Model3DFile,
                crane.GetCranePosition());
        }
    }

    private async Task LoadBoomModel()
    {
        string filePath = crane.CraneBoom.BodyVisual.Model3DFile;
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }

        if (File.Exists(filePath))
        {
            this.craneBoomLayer = await craneGroupLayer.AddModelChildLayerAsync(crane.CraneBoom.Id,
                crane.CraneBoom.Name,
                crane.CraneBoom.BodyVisual.Model3DFile,
                crane.GetCraneBoomPosition());
        }
    }

    /// <summary>
    /// Tube width as its projected value, the same for every sheave.
    /// </summary>
    private static Length sheaveDiameter { get; } = Length.FromFeet(1);
    private static System.Windows.Media.Color sheaveColor { get; } = System.Windows.Media.Colors.Red;

    /// <summary>
    /// A sheave id seen twice makes Dictionary.Add throw, which is traced and stops the remaining
    /// sheaves from being added.
    /// </summary>
    private async Task LoadLineModels()
    {
        try
        {
            foreach (var sheave in crane.CraneBoom.CraneSheaves)
            {
                var points = new List<Point3D>
                {
                    sheave.Geographic2D.ToPoint3D(sheave.Elevation),
                    sheave.CraneHook.Geographic2D.ToPoint3D(sheave.CraneHook.Elevation)
                };

                this.tubeLayers.Add(sheave.Id,
                       this.craneGroupLayer.AddTubeLayer(sheave.Id, sheave.Name, points, CraneMap3DxLayer.sheaveDiameter.Projected2DValue, CraneMap3DxLayer.sheaveColor));
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine("Error loading line models in Crane Map3dx layer" + ex.Message);
        }
    }

    /// <summary>
    /// Disposes each tube layer and then empties the map of ids, so LoadLineModels can add the same
    /// sheave ids again.
    /// </summary>
    private void UnloadLineModels()
    {
        foreach (var tubeLayer in this.tubeLayers)
        {
            tubeLayer.Value.Dispose();
        }

        this.tubeLayers.Clear();
    }

    private void UnloadCraneModel()
    {
        if (craneLayer != null)
        {
            craneLayer.Dispose();
            craneLayer = null;
        }
    }

    private void UnloadBoomModel()
    {
        if (craneBoomLayer != null)
        {
            craneBoomLayer.Dispose();
            craneBoomLayer = null;
        }
    }

    /// <summary>
    /// Renames the group, reloads the body or boom only when its model path differs, and rebuilds
    /// every tube.
    /// </summary>
    private void OnConfigChanged(object? sender, EventArgs e)
    {
        this.craneGroupLayer.Name = crane.Name;

        if (craneModelFile != crane.BodyVisual.Model3DFile)
        {
            UnloadCraneModel();
            LoadCraneModel();
        }

        if (craneBoomModelFile != crane.CraneBoom.BodyVisual.Model3DFile)
        {
            UnloadBoomModel();
            LoadBoomModel();
        }

        UnloadLineModels();
        LoadLineModels();
    }

    private void OnStateChanged(object? sender, EventArgs e)
    {
        // Avoid doing a lot of data set updates at a high frequency
        this.isDirty = true;
    }

    /// <summary>
    /// Returns at once if nothing has changed. Layer updates are sent through the application
    /// dispatcher and are skipped if there is no current application.
    /// </summary>
    public void Update()
    {
        if (!this.isDirty)
        {
            return;
        }

        if (this.craneLayer is not null)
        {
            (System.Windows.Application.Current?.Dispatcher)?.InvokeIfRequired(() =>
            {
                this.craneLayer.UpdateModelPositioning(crane.GetCranePosition());
            });
        }

        if (this.craneBoomLayer is not null)
        {
            (System.Windows.Application.Current?.Dispatcher)?.InvokeIfRequired(()=>
            {
                this.craneBoomLayer.UpdateModelPositioning(crane.GetCraneBoomPosition());
            });
        }

        // Loops over the crane's current sheaves instead of the dictionary. A sheave without a
        // tube is skipped, and a tube whose sheave is gone keeps its last path.
        foreach (var sheave in this.crane.CraneBoom.CraneSheaves)
        {
            if (this.tubeLayers.TryGetValue(sheave.Id, out DataLayer? value))
            {
                var points = new List<Point3D>
                {
                    sheave.Geographic2D.ToPoint3D(sheave.Elevation),
                    sheave.CraneHook.Geographic2D.ToPoint3D(sheave.CraneHook.Elevation)
                };
                value.UpdateTubeAttributes(points, CraneMap3DxLayer.sheaveDiameter.Projected2DValue, CraneMap3DxLayer.sheaveColor);
            }
        }

        this.isDirty = false;
    }

    /// <summary>
    /// Detaches from the crane events and disposes the crane's group layer, which takes its child
    /// layers off the map.
    /// </summary>
    public void Dispose()
    {
        crane.StateChanged -= OnStateChanged;
        crane.ConfigChanged -= this.OnConfigChanged;
        this.craneGroupLayer.Dispose();
    }
}
