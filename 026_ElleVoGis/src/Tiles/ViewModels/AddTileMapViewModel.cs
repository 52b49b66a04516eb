/*
 * A dialog model that lists every KnownTileSource enum value. SelectedSource holds the choice, and
 * OkAsync closes the dialog with a true result.
 */
using System.Linq;
using System.Threading.Tasks;
using BruTile.Predefined;
using Caliburn.Micro;

namespace ElleVo.Gis.Tiles.ViewModels;

internal sealed class AddTileMapViewModel : Screen
{
    public AddTileMapViewModel()
    {
        DisplayName = "Add Tile Map Source";
        Sources = new BindableCollection<KnownTileSource>(System.Enum.GetValues(typeof(KnownTileSource)).Cast<KnownTileSource>());
    }

    public BindableCollection<KnownTileSource> Sources { get; }

    public KnownTileSource SelectedSource { get; set; }
    
    public Task OkAsync()
    {
        TryClose(true);
        return Task.CompletedTask;
    }
}
