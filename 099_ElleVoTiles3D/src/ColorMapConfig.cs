#nullable enable
using ElleVo.Common;
using System;

namespace ElleVo.Tiles3D
{
    /// <summary>
    /// A named colour map for terrain shading, referred to by tile sets through its Id. Equality
    /// compares every stored field, so an edited copy differs from the saved config.
    /// </summary>
    public class ColorMapConfig : IEquatable<ColorMapConfig>
    {
        public ColorMapConfig()
        {
        }

        public ColorMapConfig(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Copy constructor, so edits can be made on a copy without touching the saved config.
        /// </summary>
        public ColorMapConfig(ColorMapConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Brush = other.Brush;
        }

        public Guid Id { get; set; }

        public string? Name { get; set; }

        public ColormapBrushType Brush { get; set; }

        public bool Equals(ColorMapConfig? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Id.Equals(other.Id) && Name == other.Name && Brush == other.Brush;
        }

        public override bool Equals(object? obj) => Equals(obj as ColorMapConfig);

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)Brush;
                return hashCode;
            }
        }
    }
}
