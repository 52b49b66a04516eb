/*
 * Wraps a Jumper so it can be exchanged as a shared asset. Id, name, description and row version
 * are read straight from the wrapped jumper. The jumper is serialized to XML under a "Jumper"
 * element, and that XML forms the payload of the transfer object.
 */
using System;

using System.Xml.Linq;

using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.NetworkServices
{
    internal class JumperAsset : ISharedAsset, IUniqueName
    {
        private readonly Jumper jumper;

        public JumperAsset(Jumper jumper)
        {
            if (jumper == null)
            {
                // A null jumper is rejected at construction, so every member can read the wrapped
                // instance without checks.
                throw new ArgumentNullException();
            }

            this.jumper = jumper;
        }

        public Guid Id => this.jumper.Id;

        public String Name
        {
            get
            {
                return this.jumper.Name;
            }
        }

        public String Description
        {
            get
            {
                return this.jumper.Description;
            }
        }

        public String Version
        {
            get
            {
                return this.jumper.RowVersion;
            }
        }

        public XElement Element
        {
            get
            {
                // A new XElement is built on every access, so it always reflects the jumper's
                // current state.
                return this.jumper.ToXElement(XName.Get("Jumper"));
            }
        }

        public AssetDTO ToDTO()
        {
            // The DTO carries only the id and the serialized XML; name, description and version
            // are not included.
            var dto = new AssetDTO
            {
                Id = this.Id,
                XmlData = this.Element.ToString()
            };

            return dto;
        }
    }
}
