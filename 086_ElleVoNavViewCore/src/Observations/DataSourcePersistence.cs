/*
 * Saves a data source as an "Item" XML element that holds its Id and name, and later resolves it
 * back to a live DataSource. An instance holds either a live DataSource (built from one) or just a
 * stored name and Id (read from XML). ToXElement writes whichever it has. FindDataSource replaces
 * the stored reference with a lookup by Id through DataSourceFactory.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations
{
    public class DataSourcePersistence
    {
        private DataSource dataSource = null;
        private IUniqueName item = null;

        /// <summary>
        /// Any exception from reading the element becomes a null result. One example is a missing
        /// or malformed Id attribute, which fails the Guid cast.
        /// </summary>
        public static DataSourcePersistence Create(XElement element)
        {
            try
            {
                return new DataSourcePersistence(element);
            }
            catch
            {
                return null;
            }
        }

        public DataSourcePersistence(DataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public DataSourcePersistence(XElement element)
        {
            this.dataSource = null;

            if (element != null)
            {
                var itemElement = element.Element("Item");
                if (itemElement != null)
                {
                    // A missing Name attribute gives a null name, but a missing Id throws, because
                    // an absent attribute can't be cast to Guid.
                    this.item = new UniqueName((string)itemElement.Attribute("Name"), (Guid)itemElement.Attribute("Id"));
                }
            }
        }

        /// <summary>
        /// Reads only the stored item, so it is Guid.Empty for an instance built from a DataSource.
        /// </summary>
        public Guid DataSourceId => this.item?.Id ?? Guid.Empty;

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));
            // A live source wins and is written with its FullName. With neither a source nor an
            // item, the element holds only the Version attribute.
            if (this.dataSource != null)
            {
                element.Add(new XElement("Item", 
                    new XAttribute("Id", this.dataSource.Id),
                    new XAttribute("Name", this.dataSource.FullName)));
            }
            else if (this.item != null)
            {
                element.Add(new XElement("Item", 
                    new XAttribute("Id", this.item.Id),
                    new XAttribute("Name", this.item.Name)));
            }
            return element;
        }

        public DataSource FindDataSource()
        {
            if (this.item != null)
            {
                // Overwrites any held source with the lookup result, which is null if no source
                // with that Id is registered now.
                this.dataSource = DataSourceFactory.FindDataSource(this.item.Id);
            }

            return this.dataSource;
        }
    }
}
