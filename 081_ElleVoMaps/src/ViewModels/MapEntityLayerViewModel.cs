/*
 * Wraps a MapEntityLayer for layer view models: it exposes the layer's id, name and visibility,
 * adds and removes entities on it, and persists visibility to XML. The constructor links the layer
 * back to this wrapper through its Tag and captures the dispatcher of the constructing thread.
 * Invoke and BeginInvoke later use that dispatcher to run work on that thread. Subclasses override
 * the virtual update, projection, persistence and disposal hooks, whose defaults here do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps.ViewModels
{
    public abstract class MapEntityLayerViewModel : IDisposable
    {
        #region Protected Members

        protected Dispatcher currentDispatcher;
        protected MapEntityLayer entityLayer;

        #endregion //Protected Members

        #region Constructor
        protected MapEntityLayerViewModel(MapEntityLayer entityLayer)
        {
            this.entityLayer = entityLayer;
            // The layer's Tag points back here, so code holding only the layer can reach its view
            // model.
            entityLayer.Tag = this;

            if (System.Windows.Threading.Dispatcher.CurrentDispatcher != null)
                currentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }
        #endregion  // Constructor
        
        #region Public Interface
        [Browsable(false)]
        public Guid Id => entityLayer.Id;

        [Browsable(false)]
        public virtual string LayerName { get => entityLayer.LayerName; set => entityLayer.LayerName = value; }

        [Browsable(false)]
        public virtual bool Visible 
        { 
            get => entityLayer.Visibility == Visibility.Visible;
            set 
            {
                Visibility visibility = value ? Visibility.Visible : Visibility.Collapsed;
                // Renders only when the visibility actually changes; false maps to Collapsed, not
                // Hidden.
                if (entityLayer.Visibility != visibility)
                {
                    entityLayer.Visibility = visibility;
                    entityLayer.Render();
                }
            }
        }

        [Browsable(false)]
        public MapEntityLayer EntityLayer => entityLayer;
        #endregion

        #region Public Methods
        protected void AddMapEntity(MapEntity mapEntity)
        {
            // The entity is culled against the layer's current cull rectangle before it is added.
            mapEntity.Cull(entityLayer.CullRect);
            entityLayer.AddVisual(mapEntity);
        }

        protected void RemoveMapEntity(MapEntity mapEntity)
        {
            entityLayer.DeleteVisual(mapEntity);
        }

        /// <summary>
        /// Notify the Model that the projection has changed so that it can cache any Euclidean coordinates for W/S/N
        /// </summary>
        public virtual void HandleProjectionChanged() { }

        /// <summary>
        /// Update the underlying model data
        /// </summary>
        public virtual void UpdateLayer()
        { }

        /// <summary>
        /// Render the layer and update the map visuals (line, mark, area)
        /// </summary>
        public void RenderLayer() => entityLayer.Render();

        protected void Clear() => entityLayer.Clear();

        protected void Invoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal) => 
            currentDispatcher.InvokeIfRequired(action, priority);

        protected void BeginInvoke(Action action) =>         
            currentDispatcher.BeginInvoke(action);

        #endregion //Public Methods

        #region Persistance
        [Browsable(false)]
        public virtual XName XName => "None";

        public virtual XElement ToXElement(XName name)
        {
            // The element is named by the XName property, which is "None" unless a subclass
            // overrides it, e.g. <None Id="..." Visible="true" />.
            var element = new XElement(XName,
                new XAttribute("Id", Id),
                new XAttribute("Visible", Visible));
            return element;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null) return;

            // A missing Visible attribute casts to null, so the current visibility is kept. A null
            // element leaves everything unchanged.
            Visible = (bool?)element.Attribute("Visible") ?? Visible;
        }

        public virtual void Dispose()
        {}

        #endregion //Persistance
    }
}
