/*
 * Holds the identity, text and data-source list shared by observation distributor configurations,
 * and saves it to and reads it from XML. Create needs an Id element up front; FromXElement then
 * overlays whichever other elements are present, so partial XML keeps the constructor defaults. An
 * empty RowVersion marks the config as updated. ToXElement leaves the attribute out in that case,
 * and FromXElement turns a missing attribute back into empty, so the flag survives a save and
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.ObservationDistributor.Models;

internal class BaseConfig : IEquatable<BaseConfig>
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string RowVersion { get; set; }

    /// <summary>
    /// True while RowVersion is null or empty; assigning true clears RowVersion, and assigning
    /// false leaves it unchanged.
    /// </summary>
    public bool IsUpdated
    {
        get => string.IsNullOrEmpty(RowVersion);
        set
        {
            if (value) RowVersion = string.Empty;
        }
    }

    public List<DataSourceItem> DataSources { get; set; }

    public static BaseConfig Create(XElement element)
    {
        // The explicit Guid cast throws when the Id element is absent or not a valid Guid, so
        // Create never yields a config without an id.
        var baseConfig = new BaseConfig((Guid)element.Element("Id"));
        baseConfig.FromXElement(element);
        return baseConfig;
    }

    public BaseConfig(Guid id)
    {
        Id = id;
        Name = "Observation Distributor";
        Description = string.Empty;
        DataSources = new List<DataSourceItem>();
    }

    public BaseConfig(BaseConfig other)
    {
        Id = other.Id;
        Name = other.Name;
        Description = other.Description;
        RowVersion = other.RowVersion;
        DataSources = other.DataSources is not null
            ? new List<DataSourceItem>(other.DataSources.Select(i => new DataSourceItem(i)))
            : DataSources = new List<DataSourceItem>();
    }


    public XElement ToXElement(XName name)
    {
        var element = new XElement(name,
            new XElement("Id", Id),
            new XElement("Name", Name),
            new XElement("Description", Description));

        if (!string.IsNullOrEmpty(RowVersion)) element.Add(new XAttribute("RowVersion", RowVersion));

        if (DataSources is not null && DataSources.Any())
            element.Add(new XElement("DataSources", DataSources.Select(i => i.ToXElement("DataSource"))));

        return element;
    }

    public void FromXElement(XElement element)
    {
        if (element is null)
            return;

        Id = (Guid?)element.Element("Id") ?? Id;
        Name = (string)element.Element("Name") ?? Name;
        Description = (string)element.Element("Description") ?? Description;
        // A missing attribute gives empty rather than keeping the old value, which marks the
        // config as updated.
        RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty;

        var dataSourcesElement = element.Element("DataSources");
        if (dataSourcesElement is not null)
        {
            var dataSources = new List<DataSourceItem>();
            // Entries that make DataSourceItem.Create throw are dropped without notice; with three
            // DataSource children and one failing, the new list holds two.
            foreach (var e in dataSourcesElement.Elements("DataSource"))
                try
                {
                    var dsi = DataSourceItem.Create(e);
                    dataSources.Add(dsi);
                }
                catch
                {
                }

            DataSources = dataSources;
        }
    }

    /// <summary>
    /// Compares Id, Name, Description and the data sources in order, but not RowVersion; a null
    /// DataSources on other gives false before the reference check.
    /// </summary>
    public bool Equals(BaseConfig other)
    {
        if (other is null) return false;
        if (other.DataSources is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Id.Equals(other.Id) && Name == other.Name && Description == other.Description &&
               DataSources.SequenceEqual(other.DataSources);
    }
}
