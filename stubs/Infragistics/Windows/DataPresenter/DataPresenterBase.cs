// Stand-in for Infragistics WPF (DataPresenter): the base of the data presenters: a control showing the records of a data source.
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Infragistics.Windows.DataPresenter;

/// <summary>
/// Presents the items of <see cref="DataSource"/> as records. The stand-in keeps no user layout (field order,
/// widths, sorting): its saved customisations are an empty document, and loading one checks its form only.
/// </summary>
public abstract class DataPresenterBase : Control
{
    private const string CustomizationsElementName = "xamDataPresenter";

    public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
        nameof(DataSource), typeof(IEnumerable), typeof(DataPresenterBase), new FrameworkPropertyMetadata(null));

    public IEnumerable DataSource
    {
        get => (IEnumerable)GetValue(DataSourceProperty);
        set => SetValue(DataSourceProperty, value);
    }

    /// <summary>Writes the layout customisations to <paramref name="stream"/>, which stays open.</summary>
    public void SaveCustomizations(Stream stream, bool includeRecordFilters)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        var document = new XDocument(new XElement(CustomizationsElementName, new XAttribute("version", "1")));
        var writer = new StreamWriter(stream);
        document.Save(writer);
        writer.Flush();
    }

    /// <summary>Reads customisations written by <see cref="SaveCustomizations"/>.</summary>
    public void LoadCustomizations(Stream stream, CustomizationType customizationType)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        var document = XDocument.Load(stream);
        if (document.Root?.Name.LocalName != CustomizationsElementName)
        {
            throw new InvalidOperationException("The stream holds no data presenter customisations.");
        }
    }
}
