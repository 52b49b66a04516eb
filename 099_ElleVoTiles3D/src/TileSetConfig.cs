/*
 * Holds the persisted settings of one tile set: identity, text, source path, display and enabled
 * flags, priority and colour map id. The default constructor starts a set shown, enabled, at
 * priority 1 with no colour map. The copy constructor and Equals both cover all eight properties.
 */
#nullable enable
using ElleVo.Common.Interfaces;
using System;

namespace ElleVo.Tiles3D
{
    public class TileSetConfig : IUniqueName, IEquatable<TileSetConfig>
    {
        public TileSetConfig()
        {
            Display = true;
            Enabled = true;
            Priority = 1;
            ColorMap = Guid.Empty;
        }

        /// <summary>
        /// Copies each of the eight properties, so edits to the copy leave other's values in place.
        /// </summary>
        public TileSetConfig(TileSetConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Display = other.Display;
            Enabled = other.Enabled;
            InfoPath = other.InfoPath;
            Priority = other.Priority;
            ColorMap = other.ColorMap;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string? InfoPath { get; set; }
        public bool Display { get; set; }
        public bool Enabled { get; set; }
        public int Priority { get; set; }

        public Guid ColorMap { get; set; }

        public bool Equals(TileSetConfig? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings are compared with ==, which is ordinal and case-sensitive and treats two
            // nulls as equal.
            return Id.Equals(other.Id) && Name == other.Name && Display == other.Display &&
                   Priority == other.Priority && Enabled == other.Enabled &&
                   ColorMap == other.ColorMap &&
                   Description == other.Description && InfoPath == other.InfoPath;
        }
    }
}
