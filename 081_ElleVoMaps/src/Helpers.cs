/*
 * Reads the map file Maps/Maps.xml, relative to the working directory, and steps down through its
 * map, map layer, entity layer and entity elements; Save writes MapCollection back to the same
 * path. The lookups must run in that order. Each one stores its match and sets a flag, and the
 * next level checks that flag and returns null when it is unset. A missing file, a load error or a
 * skipped step therefore makes every later lookup return null rather than throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Maps
{
    public class Helpers
    {
        const string DefaultFilename = "Maps.xml";
        /// <summary>
        /// Used both as the folder name and as the root element name that Load expects and Save
        /// writes.
        /// </summary>
        const string Folder = "Maps";

        XDocument document;

        /// <summary>
        /// Assigning these elements directly does not set the matching Loaded flags, so the lookups
        /// that depend on them still return null.
        /// </summary>
        public XElement MapsElement { get; set; }

        public XElement MapElement { get; set; }

        public XElement MapLayerElement { get; set; }

        public XElement EntityLayerElement { get; set; }

        /// <summary>
        /// The flags only ever go from false to true. A later lookup that finds nothing keeps the
        /// earlier element and flag, so deeper lookups keep searching the earlier selection.
        /// </summary>
        bool DocumentLoaded { get; set; }

        bool MapsLoaded { get; set; }

        bool MapLoaded { get; set; }

        bool MapLayerLoaded { get; set; }

        bool EntityLayerLoaded { get; set; }

        public Helpers()
        {
            Load();
        }

        public Helpers(Guid mapId)
        {
            Load();

            GetMapElement(mapId);
        }

        public void Load()
        {
            //Get full path of xml filename
            string xmlFile = System.IO.Path.Combine(Folder, DefaultFilename);

            //If load file exists, attempt to load it
            if (File.Exists(xmlFile))
            {
                // Any read or parse error is swallowed here, which leaves every flag false.
                try
                {
                    document = XDocument.Load(xmlFile);
                    if (document != null)
                    {
                        // Only a root named Maps is accepted; any other root leaves MapsLoaded
                        // false even though DocumentLoaded becomes true.
                        MapsElement = document.Element(Folder);
                        if (MapsElement != null) MapsLoaded = true;
                        DocumentLoaded = true;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Selects the first Map whose Id attribute equals Id. Each Map examined needs an Id that
        /// parses as a Guid, because the cast throws otherwise. On a miss it returns whatever
        /// MapElement already held: null on a fresh instance, or the match from an earlier call.
        /// </summary>
        public XElement GetMapElement(Guid Id)
        {
            if (!MapsLoaded)
                return null;

            var maps = MapsElement.Elements("Map");
            if (maps.Count() > 0)
            {
                foreach (var m in maps)
                {
                    if (Id == (Guid)m.Attribute("Id"))
                    {
                        MapElement = m;
                        MapLoaded = true;
                        break;
                    }
                }
            }

            return MapElement;
        }

        /// <summary>
        /// Follows the same pattern for MapLayer by LayerName, using ordinal, case-sensitive
        /// equality. A missing attribute casts to null, so a null layerName matches an unnamed
        /// layer. Without a MapLayers element it returns null; otherwise a miss returns the earlier
        /// selection, as GetMapElement does.
        /// </summary>
        public XElement GetMapLayerElement(string layerName)
        {
            if (!MapLoaded)
                return null;

            var layersElement = MapElement.Element("MapLayers");
            if (layersElement != null)
            {
                var layers = layersElement.Elements("MapLayer");
                if (layers.Count() > 0)
                {
                    foreach (var l in layers)
                    {
                        if ((string)l.Attribute("LayerName") == layerName)
                        {
                            MapLayerElement = l;
                            MapLayerLoaded = true;
                            break;
                        }
                    }
                }

                return MapLayerElement;
            }
            return null;
        }

        /// <summary>
        /// Unlike the lookups above, a miss returns null here. EntityLayerElement and its flag
        /// still keep any earlier match, and the entity lookups below go on searching that layer.
        /// </summary>
        public XElement GetEntityLayerElement(Guid entityLayerId)
        {
            if (!MapLayerLoaded)
                return null;

            //Locate layer entities element
            var layersElement = MapLayerElement.Element("MapEntityLayers");
            if (layersElement != null)
            {
                //Locate matching Entity Layer
                var entityLayers = layersElement.Elements("MapEntityLayer");
                if (entityLayers.Count() > 0)
                {
                    foreach (var l in entityLayers)
                    {
                        if ((Guid)l.Attribute("Id") == entityLayerId)
                        {
                            EntityLayerElement = l;
                            EntityLayerLoaded = true;
                            return EntityLayerElement;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the same search keyed on LayerName; a string argument binds to this overload.
        /// </summary>
        public XElement GetEntityLayerElement(string entityLayerName)
        {
            if (!MapLayerLoaded)
                return null;

            //Locate layer entities element
            var layersElement = MapLayerElement.Element("MapEntityLayers");
            if (layersElement != null)
            {
                //Locate matching Entity Layer
                var entityLayers = layersElement.Elements("MapEntityLayer");
                if (entityLayers.Count() > 0)
                {
                    foreach (var l in entityLayers)
                    {
                        if ((string)l.Attribute("LayerName") == entityLayerName)
                        {
                            EntityLayerElement = l;
                            EntityLayerLoaded = true;
                            return EntityLayerElement;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first MapEntity with this Type without storing it, so it can be called
        /// repeatedly without changing the chain.
        /// </summary>
        public XElement GetMapEntityElement(string entityType)
        {
            if (!EntityLayerLoaded)
                return null;

            XElement mapEntityElement = null;

            //Locate layer entities element
            var entitiesElement = EntityLayerElement.Element("MapEntities");
            if (entitiesElement != null)
            {
                //Locate matching map entity type
                var mapEntities = entitiesElement.Elements("MapEntity");
                if (mapEntities.Count() > 0)
                {
                    foreach (var e in mapEntities)
                    {
                        if ((string)e.Attribute("Type") == entityType)
                        {
                            mapEntityElement = e;
                            break;
                        }
                    }
                }
            }
            return mapEntityElement;
        }

        /// <summary>
        /// Scans every child of MapEntities, whatever its element name. Children without a Name
        /// attribute are skipped, so a null name matches nothing.
        /// </summary>
        public XElement GetMapEntityElementByName(string name)
        {
            if (!EntityLayerLoaded)
                return null;

            //Locate layer entities element
            var entitiesElement = EntityLayerElement.Element("MapEntities");
            if (entitiesElement != null)
            {
                //Locate matching map entity type
                var mapEntities = entitiesElement.Elements();
                foreach (var e in mapEntities)
                {
                    var nameAttribute = e.Attribute("Name");
                    if (nameAttribute != null && nameAttribute.Value == name)
                    {
                        return e;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A string argument binds to the Type overload above, so this overload is reached with
        /// non-string values such as a Guid. The Id attribute must equal Id.ToString() exactly,
        /// e.g. a Guid in its lowercase hyphenated form, because the comparison is ordinal.
        /// </summary>
        public XElement GetMapEntityElement(object Id)
        {
            if (!EntityLayerLoaded)
                return null;

            XElement mapEntityElement = null;

            //Locate layer entities element
            var entitiesElement = EntityLayerElement.Element("MapEntities");
            if (entitiesElement != null)
            {
                //Locate matching map entity type
                var mapEntities = entitiesElement.Elements();
                if (mapEntities.Count() > 0)
                {
                    foreach (var e in mapEntities)
                    {
                        if ((string)e.Attribute("Id") == Id.ToString())
                        {
                            mapEntityElement = e;
                            break;
                        }
                    }
                }
            }
            return mapEntityElement;
        }

        /// <summary>
        /// Serialises MapCollection.Instance and does not depend on any loaded instance. Directory
        /// creation sits outside the try, so its failures reach the caller; failures inside the try
        /// are only traced.
        /// </summary>
        public static void Save()
        {
            //Get full path of xml filename

            var xmlFile = System.IO.Path.Combine(Folder, DefaultFilename);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(xmlFile));

            try
            {
                var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment("4MelbeVel Maps"));

                document.Add(MapCollection.Instance.ToXElement(Folder));
                // Writing to a temporary file first leaves the existing file intact if
                // serialisation fails.
                var tempFile = xmlFile + ".tmp";
                document.Save(tempFile);

                // delete existing file only once the new one is written
                if (File.Exists(xmlFile))
                    File.Delete(xmlFile);
                // File.Move with two arguments will not overwrite an existing file, hence the
                // delete above.
                File.Move(tempFile, xmlFile);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to save maps: {0}", ex.Message));
            }
        }
    }
}
