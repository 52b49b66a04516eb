/*
 * Keeps one shared, observable list of maps. Callers can look a map up by Guid, give a map a fresh
 * random Guid when its Id is already in the list, and write every map into one versioned XML
 * element.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Maps
{
    public class MapCollection : ObservableCollection<Map>
    {
        private static MapCollection instance = new MapCollection();

        public static MapCollection Instance
        {
            get { return instance; }
        }

        public Map this[Guid id]
        {
            // Returns null when no map has that Id; if Ids repeat, the first in list order wins.
            get { return this.FirstOrDefault(i => i.Id == id); }
        }

        internal void EnsureUniqueId(Map map)
        {
            // A clash is resolved by assigning a new random Guid; the map is not added to the list
            // here.
            if (this.FirstOrDefault(i => i.Id == map.Id) != null)
                map.Id = Guid.NewGuid();
        }

        #region XML

        public XElement ToXElement(XName name)
        {
            var xMaps = new XElement(name,
                new XAttribute("Version", "1.0"));

            foreach (var image in instance)
            {
                xMaps.Add(image.ToXElement("Map"));
            }
            return xMaps;
        }

        #endregion
    }
}
