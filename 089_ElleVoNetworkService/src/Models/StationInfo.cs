using System;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// A station (NavView instance) of the project as registered on the shared cache: its name and
    /// the id the cache gave it. Two infos are equal when both name and id match.
    /// </summary>
    public class StationInfo : IEquatable<StationInfo>
    {
        public StationInfo(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public string Id { get; }

        public bool Equals(StationInfo other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(Name, other.Name) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object obj) => Equals(obj as StationInfo);

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Name?.GetHashCode() ?? 0) * 397) ^ (Id?.GetHashCode() ?? 0);
            }
        }

        public override string ToString() => Name;
    }
}
