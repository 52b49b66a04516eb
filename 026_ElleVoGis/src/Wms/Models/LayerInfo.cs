/*
 * Holds a tree of WMS layers as plain data (name, title, queryable flag and a selection flag) and
 * converts it to and from XML. Trees are built from a BruTile `Layer` hierarchy or from XML, and
 * they can be deep-copied, flattened to their queryable nodes, or turned into the list of selected
 * layer names. `ToXElement` and `FromXElement` use the same element layout, so a tree written by
 * one can be read back by the other. Equality compares every field and recurses through the whole
 * child tree.
 */
using BruTile.Wms;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Gis.Wms.Models
{
    internal class LayerInfo : System.IEquatable<LayerInfo>
    {
        #region Static Members

        /// <summary>
        /// Recursively mirrors the capabilities layer tree, and each node starts selected exactly
        /// when it is queryable. So a fresh tree selects every queryable layer and nothing else.
        /// </summary>
        public static LayerInfo Create(Layer layer)
        {
            return new LayerInfo
            {
                Name = layer.Name,
                Title = layer.Title,
                Queryable = layer.Queryable,
                IsSelected = layer.Queryable,
                ChildLayers = layer.ChildLayers.Select(Create).ToArray()
            };
        }


        /// <summary>
        /// Returns null for a null element; otherwise starts from the default constructor's empty
        /// values and lets `FromXElement` overwrite them.
        /// </summary>
        public static LayerInfo? Create(XElement element)
        {
            if (element == null)
            {
                return default;
            }

            var result = new LayerInfo();
            result.FromXElement(element);
            return result;
        }

        /// <summary>
        /// Walks the trees depth first and yields each queryable node before its descendants. A
        /// non-queryable parent is still searched, so its queryable children are found. For
        /// example, roots R (not queryable) with child A (queryable) and S (queryable) yield A,
        /// then S.
        /// </summary>
        public static IEnumerable<LayerInfo> GetQueryableLayers(
            IEnumerable<LayerInfo> layers)
        {
            foreach (var li in layers)
            {
                if (li.Queryable)
                {
                    yield return li;
                }

                if (li.ChildLayers != null)
                {
                    foreach (var childLayer in GetQueryableLayers(
                                 li.ChildLayers))
                    {
                        yield return childLayer;
                    }
                }
            }
        }

        #endregion

        #region Constructors

        public LayerInfo()
        {
            Name = string.Empty;
            Title = string.Empty;
            ChildLayers = [];
        }

        /// <summary>
        /// Deep copy: every child node is copied recursively, so later edits to the copy never
        /// reach the original tree.
        /// </summary>
        public LayerInfo(LayerInfo other)
        {
            Name = other.Name;
            Title = other.Title;
            Queryable = other.Queryable;
            IsSelected = other.IsSelected;
            ChildLayers = other.ChildLayers.Select(i => new LayerInfo(i))
                .ToArray();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the fields as child elements, with booleans as "true"/"false". Children go under
        /// a "Layers" element as "Layer" entries, and the "Layers" element is left out when there
        /// are no children.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var result = new XElement(name,
                new XElement("Name", Name),
                new XElement("Title", Title),
                new XElement("Queryable", Queryable),
                new XElement("IsSelected", IsSelected));
            if (ChildLayers != null && ChildLayers.Any())
            {
                var childElement = new XElement("Layers");
                foreach (var layer in ChildLayers)
                {
                    childElement.Add(layer.ToXElement("Layer"));
                }

                result.Add(childElement);
            }

            return result;
        }

        /// <summary>
        /// Each missing scalar element leaves the current value in place, because casting a null
        /// element to `string?` or `bool?` gives null. `ChildLayers` is always replaced, and it
        /// becomes empty when there is no "Layers" element.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Name = (string?)element.Element("Name") ?? Name;
            Title = (string?)element.Element("Title") ?? Title;
            Queryable = (bool?)element.Element("Queryable") ?? Queryable;
            IsSelected = (bool?)element.Element("IsSelected") ?? IsSelected;
            var childLayerElement = element.Element("Layers");
            var childLayers = new List<LayerInfo>();
            if (childLayerElement != null)
            {
                foreach (var childElement in
                         childLayerElement.Elements("Layer"))
                {
                    var childLayer = new LayerInfo();
                    childLayer.FromXElement(childElement);
                    childLayers.Add(childLayer);
                }
            }

            ChildLayers = childLayers.ToArray();
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public string Title { get; set; }

        public bool Queryable { get; set; }

        public bool IsSelected { get; set; }

        public LayerInfo[] ChildLayers { get; set; }

        /// <summary>
        /// Yields the names of selected descendants only, never this node's own name, in
        /// depth-first order. Example: children A (selected) with child B (selected), and C (not
        /// selected), give "A", "B".
        /// </summary>
        public IEnumerable<string> SelectedLayerNames
        {
            get
            {
                if (ChildLayers == null)
                {
                    yield break;
                }

                foreach (var childLayer in ChildLayers)
                {
                    if (childLayer.IsSelected)
                    {
                        yield return childLayer.Name;
                    }

                    if (childLayer.ChildLayers != null)
                    {
                        foreach (string s in childLayer.SelectedLayerNames)
                        {
                            yield return s;
                        }
                    }
                }
            }
        }
        #endregion

        #region IEquatable<LayerInfo> Members

        /// <summary>
        /// `SequenceEqual` uses this same `Equals` for each child, so two trees are equal only if
        /// every node matches at every depth and in the same order.
        /// </summary>
        public bool Equals(LayerInfo? other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Name == other.Name && Title == other.Title
                                      && Queryable == other.Queryable
                                      && IsSelected == other.IsSelected
                                      && ChildLayers.SequenceEqual(
                                          other.ChildLayers);
        }

        #endregion
    }
}
