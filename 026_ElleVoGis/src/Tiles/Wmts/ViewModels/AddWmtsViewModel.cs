/*
 * A dialog for adding a WMTS layer. GetCapabilitiesAsync downloads the capabilities XML from Url,
 * removes ResourceURL elements whose resourceType is TileJSON, and parses the rest into HTTP tile
 * sources listed in TileSources for the user to pick as TileSource. Any failure while downloading
 * or parsing is shown in an error message box. Ok and Cancel close the dialog with a true or false
 * result.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using BruTile.Web;
using BruTile.Wmts;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Gis.Wms.Models;

namespace ElleVo.Gis.Tiles.Wmts.ViewModels;

internal sealed class AddWmtsViewModel : Screen
{
    public AddWmtsViewModel()
    {
        DisplayName = "Add WMTS";
        TileSources = new AddRangeObservableCollection<HttpTileSource>();   
    }
    
    public string Url { get; set; }

    public ObservableCollection<HttpTileSource> TileSources { get; }

    public HttpTileSource TileSource { get; set; }

    public async Task GetCapabilitiesAsync()
    {
        Exception exception = null;
        try
        {
            // The list is emptied first, so a failed request does not leave the previous results
            // behind.
            TileSources.Clear();
            var client = WmsSource.CreateHttpClient();
            var httpResponseMessage = await client.GetAsync(Url);
            httpResponseMessage.EnsureSuccessStatusCode();
            var responseContentString = await httpResponseMessage.Content.ReadAsStringAsync();
            
            var xDocument = XDocument.Parse(responseContentString);
            
            // Matching by local name ignores the XML namespace. Only elements whose resourceType
            // attribute equals "TileJSON" exactly are removed.
            xDocument.Descendants()
                .Where(i => i.Name.LocalName == "ResourceURL")
                .Where(i => (string)i.Attribute("resourceType") == "TileJSON")
                .Remove();
            
            // The edited document is written to memory and the stream is rewound, so the parser
            // reads it from the start.
            using var stream = new MemoryStream();
            xDocument.Save(stream);
            stream.Seek(0, SeekOrigin.Begin);
            
            foreach (var source in WmtsParser.Parse(stream, BoundingBoxAxisOrderInterpretation.Natural))
            {
                TileSources.Add(source);
            }
            
        }
        catch (Exception e)
        {
            exception = e;
        }

        if (exception != null)
        {
            // Only the exception's message is shown.
            await Show.MessageBox(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxButton.OK).ExecuteAsync();
        }
    }

    public void Ok()
    {
        TryClose(true);
    }

    public void Cancel()
    {
        TryClose(false);
    }
}
