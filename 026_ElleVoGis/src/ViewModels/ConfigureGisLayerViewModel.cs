/*
 * Hosts the editor for one GIS layer as a saveable dialog screen. GisLayerViewModelFactory picks
 * the inner view model from the layer's type, and this screen conducts it so that it activates and
 * closes along with the screen. Change checks, saves and reverts are forwarded to it, and the
 * async save runs the synchronous save and returns a task that has already completed.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.ViewModels;

internal class ConfigureGisLayerViewModel : AsyncSaveableScreen
{
    private readonly IGisLayerService _gisLayerService;
    private readonly IGisLayer _gisLayer;
    
    public ConfigureGisLayerViewModel(IGisLayerService gisLayerService, IGisLayer gisLayer, DialogButtons dialogButtons) : base(dialogButtons)
    {
        _gisLayerService = gisLayerService;
        _gisLayer = gisLayer;
        GisLayerViewModel = GisLayerViewModelFactory.Create(_gisLayer);
        // Conducting ties the inner screen's lifecycle to this one, which matters because
        // GisLayerViewModel subscribes to layer changes on initialize and unsubscribes on close.
        ScreenExtensions.ConductWith(GisLayerViewModel, this);
    }

    public GisLayerViewModel GisLayerViewModel { get; }

    public override bool HasChanges()
    {
        return GisLayerViewModel.HasChanges();
    }

    public override void SaveChanges()
    {
        GisLayerViewModel.SaveChanges();
    }

    public override void RevertChanges()
    {
        GisLayerViewModel.RevertChanges();
    }

    public override Task SaveChangesAsync()
    {
        GisLayerViewModel.SaveChanges();
        return Task.CompletedTask;
    }
}
