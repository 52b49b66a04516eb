using System.Collections.Generic;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// Data of /vehicles/{id}: the vehicle, its acoustics switch and the ids of its solutions.
    /// </summary>
    internal class Vehicle
    {
        public Vehicle()
        {
        }

        public Vehicle(string id, string name, bool? acoustics)
        {
            ID = id;
            Name = name;
            Acoustics = acoustics;
        }

        public string ID { get; set; }

        public string Name { get; set; }

        public bool? Acoustics { get; set; }

        public List<string> Solutions { get; set; }
    }
}
