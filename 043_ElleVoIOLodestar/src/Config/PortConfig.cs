/*
 * Abstract base for port settings holding an id, a name and three flags; the protected copy
 * constructor lets a derived class copy these five values from another instance.
 */
namespace ElleVo.IO.Lodestar.Config
{
    internal abstract class PortConfig
    {
        protected PortConfig()
        {
        }

        protected PortConfig(PortConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            IsEnabled = other.IsEnabled;
            IsEcho = other.IsEcho;
            IsMultiplex = other.IsMultiplex;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsEcho { get; set; }

        public bool IsMultiplex { get; set; }
    }
}
