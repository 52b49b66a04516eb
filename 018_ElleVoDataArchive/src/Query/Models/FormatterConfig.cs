using ElleVo.Common;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    public class FormatterConfig : IEquatable<FormatterConfig>
    {
        public FormatterConfig()
        {
            Items = new List<FormattableItem>();
        }

        public FormatterConfig(FormatterConfig other) : this()
        {
            // Chains to the parameterless constructor first, so Items exists before UpdateConfig
            // replaces it.
            UpdateConfig(other);
        }

        public FormatterConfig(XElement element) : this()
        {
            // The explicit Guid conversion throws when the Id element is missing, so every loaded
            // config must have an id.
            Id = (Guid) element.Element("Id");
            foreach (var item in element.Elements("FormatItem"))
            {
                Items.Add(FormattableItemFactory.Create(item));
            }

            DataProvider = QueryDataSourceProviderFactory.Create(element.Element("DataProvider"));
            // Missing CRS elements read as null and become 0 through GetValueOrDefault.
            SourceCrsId = ((int?) element.Element("SourceCrsId")).GetValueOrDefault();

            var targetCrsId = ((int?) element.Element("TargetCrsId")).GetValueOrDefault();
            // A target code with no match falls back to the working CRS; for example, a file with
            // no TargetCrsId gives 0, and unless some available CRS has code 0, the working CRS
            // code is used and a trace message is written.
            if (Geodesy.Instance.AllAvailableHorizontalCrs.All(s => s.CrsCode != targetCrsId))
            {
                Trace.WriteLine($"Loading Formatter Error: CRS {targetCrsId} is not available on this project. Switching to working CRS of {Geodesy.Instance.Working.CrsCode}");
                targetCrsId = Geodesy.Instance.Working.CrsCode;
            }

            TargetCrsId = targetCrsId;
        }

        public XElement ToXElement(XName name)
        {
            var elem = new XElement(name);
            elem.Add(new XElement("Id", Id));
            elem.Add(DataProvider.ToXElement("DataProvider"));
            foreach (var item in Items)
            {
                elem.Add(item.ToXElement("FormatItem"));
            }
            elem.Add(new XElement("SourceCrsId", SourceCrsId));
            elem.Add(new XElement("TargetCrsId", TargetCrsId));

            return elem;
        }

        public void UpdateConfig(FormatterConfig other)
        {
            Id = other.Id;
            // A new list is built with each item passed through the factory, so changing this list
            // does not change other's list.
            Items = new List<FormattableItem>(other.Items.Select(s => FormattableItemFactory.Create(s)));

            var observationtype = other.GetObservationType();

            // The provider is recreated from the other provider's observation type, source id,
            // name and path instead of being shared.
            DataProvider = QueryDataSourceProviderFactory.Create(observationtype, other.DataProvider.DataSourceId, other.DataProvider.Name, other.DataProvider.Path);

            SourceCrsId = other.SourceCrsId;
            TargetCrsId = other.TargetCrsId;
        }

        public Type GetObservationType()
        {
            // Takes the first generic type argument of the provider's runtime type; a provider
            // whose type is not generic has no such argument, and indexing it throws.
            return DataProvider.GetType().GetGenericArguments()[0];
        }

        public Guid Id { get; set; }
        public List<FormattableItem> Items { get; set; }
        public int SourceCrsId { get; set; }
        public int TargetCrsId { get; set; }
        public IQueryDataProvider DataProvider { get; set; }

        public bool Equals(FormatterConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Providers are compared through DataProviderHelper; items must match one by one and
            // in the same order.
            if (!DataProviderHelper.ProviderEquals(DataProvider, other.DataProvider)) return false;
            return Id.Equals(other.Id) && TargetCrsId == other.TargetCrsId && SourceCrsId == other.SourceCrsId && Items.SequenceEqual(other.Items);
        }

        public IObservationFormatter CreateObsFormatter()
        {
            return FormatterFactory.CreateObservationFormatter(DataProvider, this);
        }
    }
}
