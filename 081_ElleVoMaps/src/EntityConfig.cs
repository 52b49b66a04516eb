using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.Maps
{
    /// <summary>
    /// data class for communicating entity layer UI configuration
    /// notes:  EntityConfig should never be subclassed due to Equals/GetHashcode
    /// design:  clone/assign/copy ctor, default constructor, Xml Read/Write.
    /// </summary>
    public class EntityConfig : IEquatable<EntityConfig>, IMapScaleDisplay
    {
        private double opacity;

        /// <summary>
        /// Creates a config with default scale range, visible and fully opaque
        /// </summary>
        public EntityConfig()
        {
            MinimumScale = MapScaleDisplay.DefaultMinScale;
            MaximumScale = MapScaleDisplay.DefaultMaxScale;
            IsVisible = true;
            Opacity = 1;
        }

        /// <summary>
        /// Copies another EntityConfigs data into this instance
        /// </summary>
        public EntityConfig(EntityConfig other)
        {
            // This constructor does not chain to the default one, so every property added later
            // must be copied here as well.
            this.MinimumScale = other.MinimumScale;
            this.MaximumScale = other.MaximumScale;
            this.IsVisible = other.IsVisible;
            this.Opacity = other.Opacity;
        }

        /// <summary>
        /// Construct config from an XElement - as written by <see cref="EntityConfig.ToXElement"/>
        /// </summary>
        /// <remarks>uses <see cref="EntityConfig()"/> to assure that any missing/upgrade config values that we add subsequently
        /// get set to some default value</remarks>
        public EntityConfig(XElement element) : this()
        {
            // Missing attributes fall back to visible and fully opaque; text that does not parse
            // as a bool or double throws instead.
            IsVisible = (bool?)element.Attribute(nameof(IsVisible)) ?? true;
            Opacity = (double?)element.Attribute(nameof(Opacity)) ?? 1;
            // A missing scale element keeps the default set by the chained constructor.
            MinimumScale = (double?)element.Element(nameof(MinimumScale)) ?? MinimumScale;
            MaximumScale = (double?)element.Element(nameof(MaximumScale)) ?? MaximumScale;
        }

        /// <summary>
        /// assigns another instance to this one - to be overridden in subclasses
        /// </summary>
        public virtual EntityConfig AssignFrom(EntityConfig other)
        {
            IsVisible = other.IsVisible;
            Opacity = other.Opacity;
            MinimumScale = other.MinimumScale;
            MaximumScale = other.MaximumScale;

            return this;
        }

        /// <inheritdoc />
        public bool IsVisible { get; set; }

        /// <inheritdoc />
        public double Opacity
        {
            get => opacity;
            // Out-of-range values are clamped rather than rejected, e.g. 1.5 is stored as 1 and
            // -0.2 as 0.
            set => opacity = value.Clamp(0, 1);
        }

        /// <inheritdoc />
        public double MinimumScale { get; set; }

        /// <inheritdoc />
        public double MaximumScale { get; set; }

        /// <summary>
        /// Write this config out to an XElement
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            // Visibility and opacity go out as attributes and the scales as child elements; both
            // readers look them up in exactly these places.
            return new XElement(name,
                new XAttribute(nameof(IsVisible), IsVisible),
                new XAttribute(nameof(Opacity), Opacity),
                new XElement(nameof(MinimumScale), MinimumScale),
                new XElement(nameof(MaximumScale), MaximumScale)
            );
        }

        /// <summary>
        /// Read from an XElement - as written by <see cref="EntityConfig.ToXElement"/>
        /// </summary>
        /// <remarks>values missing from the element keep their current value</remarks>
        public virtual void FromXElement(XElement element)
        {
            // cascading upgrade constructors may pass in null;
            if (null == element)
                return;

            // Each missing value keeps its current setting, so a partial element updates only what
            // it holds.
            IsVisible = (bool?)element.Attribute(nameof(IsVisible)) ?? IsVisible;
            Opacity = (double?)element.Attribute(nameof(Opacity)) ?? Opacity;
            MinimumScale = (double?)element.Element(nameof(MinimumScale)) ?? MinimumScale;
            MaximumScale = (double?)element.Element(nameof(MaximumScale)) ?? MaximumScale;            
        }

        /// <summary>
        /// indicates to creator/parent to save us to database
        /// </summary>
        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// notifies of changed, so parent can save to database
        /// </summary>
        /// <remarks>this should be done by each instance whenever we change some property</remarks>
        public void NotifyChanged()
        {
            // Setters never raise this, so callers must call NotifyChanged after a change; with no
            // subscribers nothing happens.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public bool Equals(EntityConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return opacity.Equals(other.opacity) && IsVisible == other.IsVisible && MinimumScale.Equals(other.MinimumScale) && MaximumScale.Equals(other.MaximumScale);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type must match, so an instance of a derived type never equals a plain
            // EntityConfig here.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((EntityConfig)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Only opacity and IsVisible feed the hash. Configs that are equal always share both,
            // so their hashes agree; changing a scale value never changes the hash.
            return (opacity.GetHashCode() * 397) ^ IsVisible.GetHashCode();
        }
    }
}
