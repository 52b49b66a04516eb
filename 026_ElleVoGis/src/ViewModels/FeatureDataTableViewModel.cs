/*
 * Shows the attributes of a feature collection as one read-only grid per feature, each on its own
 * tab. The tabs are built once in the constructor, and a null or empty collection leaves Tabs
 * empty. CloseCommand closes the screen through TryClose.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using NetTopologySuite.Features;

namespace ElleVo.Gis.ViewModels;

using StringObjectKeyValuePair = KeyValuePair<string, object>;

internal class FeatureDataTableViewModel : Screen
{
    private readonly FeatureCollection _featureCollection;
    public FeatureDataTableViewModel(FeatureCollection featureCollection)
    {
        _featureCollection = featureCollection;
        
        Tabs = new BindableCollection<TabItem>();
        CreateTabsForFeatures(_featureCollection);
    }
    
    public BindableCollection<TabItem> Tabs { get; }

    private void CreateTabsForFeatures(FeatureCollection featureCollection)
    {
        if (featureCollection == null || featureCollection.Count == 0)
        {
            return;
        }
        
        foreach (var feature in featureCollection)
        {
            var dgvTabPage = CreateDataGridForFeature(feature);
            
            // Every tab carries the same header, so tabs are told apart only by position.
            var tabItem = new TabItem
            {
                Header = "Feature",
                Content = dgvTabPage,
            };

            Tabs.Add(tabItem);
        }
    }

    private DataGrid CreateDataGridForFeature(IFeature feature)
    {
        // AutoGenerateColumns is off, so only the two declared columns appear, bound to Key and
        // Value of each pair.
        var featureDgv = new DataGrid
        {
            AutoGenerateColumns = false,
            IsReadOnly = true
        };
        
        featureDgv.Columns.Add(new DataGridTextColumn { Header = "Name", Binding = new System.Windows.Data.Binding("Key") });
        featureDgv.Columns.Add(new DataGridTextColumn { Header = "Value", Binding = new System.Windows.Data.Binding("Value") });

        // Each attribute name becomes one row that pairs the name with its value; for example,
        // attributes Id=7 and Type="Road" give two rows.
        var attributeList = feature.Attributes.GetNames().Select(name => new StringObjectKeyValuePair(name, feature.Attributes[name])).ToList();
        featureDgv.ItemsSource = attributeList;
        
        return featureDgv;
    }

    private AsyncDelegateCommand? closeCommand;
    /// <summary>
    /// Created on first access and reused after that.
    /// </summary>
    public AsyncDelegateCommand CloseCommand => closeCommand ??= new AsyncDelegateCommand(async () => await TryCloseAsync());
    private Task TryCloseAsync()
    {
        TryClose();
        return Task.CompletedTask;
    }
}
