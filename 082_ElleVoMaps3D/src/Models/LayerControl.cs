/*
 * Represents a map layer that holds child layers and entities but has no level of detail of its
 * own. Child layers come from the entity factory and are kept in DisplayChildren, while entities
 * are passed to Map3D with this layer as their layer. Hiding labels moves every tagged billboard
 * out of each child's Children into a private list. Showing them moves back those whose tag
 * matches that child's Id. The label flag is saved to and read back from XML, and listeners are
 * notified after each change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Lib3D.Core;

namespace ElleVo.Maps3D.Models
{
    public class LayerControl : LodControlBase
    {
        /// <summary>
        /// Holds labels taken out of the scene while labels are hidden. Each one stays here until
        /// SetLabelVisibility shows a child whose Id equals the label's Tag.
        /// </summary>
        private List<Visual3D> labels = new List<Visual3D>();

        public LayerControl(string name, Map3D map3D) : base(name, map3D)
        {

        }

        /// <summary>
        /// The flags choose the layer variant in Map3DEntityFactory. The new layer is added to
        /// DisplayChildren with this layer as its Parent, then returned.
        /// </summary>
        public LayerControl AddLevel(string name, bool simple = false, bool notLabel = false)
        {
            var layer = Map3DEntityFactory.Create(name, this.Map3D, simple, notLabel);
            DisplayChildren.Add(layer);
            layer.Parent = this;
            return layer;
        }

        /// <summary>
        /// This only removes the layer from DisplayChildren; the removed layer's Parent stays set.
        /// </summary>
        public void RemoveLevel(LayerControl layerControl)
        {
            if (layerControl == null)
            {
                return;
            }

            DisplayChildren.Remove(layerControl);
        }

        /// <summary>
        /// Puts the entity in the scene under this layer; isFollowable lets the camera follow it.
        /// </summary>
        public void AddEntity(LodControlBase entity, bool isFollowable = false)
        {
            entity.IsFollowable = isFollowable;
            Map3D.Add(this, entity);
        }

        /// <summary>
        /// Takes the entity out of the scene and out of this layer.
        /// </summary>
        public void RemoveEntity(LodControlBase entity)
        {
            if (entity == null)
            {
                return;
            }

            Map3D.Remove(entity);
        }

        /// <summary>
        /// Layers have no geometry of their own, so both level-of-detail hooks do nothing.
        /// </summary>
        public override void UpdateLevelOfDetail(Point3D newCameraPosition, Frustum newFrustum)
        {
            return;
        }

        protected override void ForceUpdateLevelOfDetail()
        {
            return;
        }

        private bool isLabelVisible = true;
        public bool IsLabelVisible
        {
            get { return isLabelVisible; }
            set
            {
                // Only an actual change reapplies visibility to the display children and raises
                // LabelVisibilityUpdated.
                if (isLabelVisible != value)
                {
                    isLabelVisible = value;
                    
                    if (this.DisplayChildren != null)
                    {
                        foreach (var child in this.DisplayChildren)
                        {
                            this.SetLabelVisibility(child);
                        }
                    }
                    NotifyLabelVisibilityChanged();
                }
            }
        }

        /// <summary>
        /// When showing, parked labels whose Tag is a Guid equal to child.Id go back into
        /// child.Children. When hiding, every TaggedTextBillboardVisual3D in child.Children is
        /// parked whatever its tag. A child added later is only processed when this method is
        /// called for it.
        /// </summary>
        public void SetLabelVisibility(LodControlBase child)
        {
            if (child != null && child.Children != null)
            {
                if (isLabelVisible)
                {
                    // Every parked label whose Tag matches the child's Id goes back on each call.
                    if (labels.Count > 0)
                    {
                        for (int i = 0; i < labels.Count; i++)
                        {
                            Visual3D label = labels[i];
                            if (label is TaggedTextBillboardVisual3D)
                            {
                                var tag = (label as TaggedTextBillboardVisual3D).Tag as Guid?;
                                if (tag == child.Id)
                                {
                                    child.Children.Add(label);
                                    labels.Remove(label);
                                    // Steps back because removing the label shifted the next one
                                    // into slot i.
                                    i--;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (child.Children.Count > 0)
                    {
                        for (int i = 0; i < child.Children.Count; i++)
                        {
                            Visual3D obj = child.Children[i];
                            if (obj is TaggedTextBillboardVisual3D)
                            {
                                labels.Add(obj);
                                child.Children.Remove(obj);
                                // Steps back because removing the label shifted the next child
                                // into slot i.
                                i--;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the name, the parent's display name (empty for a layer without a parent) and the
        /// label flag; FromXElement reads back only the flag.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Name", DisplayName),
                new XAttribute("Parent", Parent != null ? Parent.DisplayName : string.Empty),
                new XAttribute("IsLabelVisible", IsLabelVisible));
        }

        public void FromXElement(XElement element)
        {
            // A missing attribute means visible. Assigning through the property also applies the
            // change to the children.
            IsLabelVisible = (bool?)element.Attribute("IsLabelVisible") ?? true;
        }

        /// <summary>
        /// This event is raised after the label visibility operation is completed
        /// </summary>
        public event EventHandler<EventArgs> LabelVisibilityUpdated;
        /// <summary>
        /// Function that raises the label visibility event
        /// </summary>
        private void NotifyLabelVisibilityChanged()
        {
            EventHandler<EventArgs> handler = LabelVisibilityUpdated;
            if (handler != null)
            {
                try
                {
                    // The sender is this layer and the event args are null. Handler exceptions are
                    // swallowed so they cannot interrupt the property setter.
                    handler(this, null);
                }
                catch
                {
                    // Ignore.
                }
            }
        }
    }
}
