/*
 * Wraps a Structure so it can be exchanged as a shared asset. Id, name, description and row
 * version come from the structure. The structure's Config is serialized under a "Structure"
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
    internal class StructureAsset : ISharedAsset, IUniqueName
    {
        private readonly Structure structure;

        public StructureAsset(Structure structure)
        {
            if (structure == null)
            {
                // A null structure is rejected here, so the members below never need a null check.
                throw new ArgumentNullException();
            }

            this.structure = structure;
        }

        public Guid Id => this.structure.Id;

        public String Name
        {
            get
            {
                return this.structure.Name;
            }
        }

        public String Description
        {
            get
            {
                return this.structure.Description;
            }
        }

        public String Version
        {
            get
            {
                return this.structure.RowVersion;
            }
        }

        public XElement Element
        {
            get
            {
                // Only the structure's Config is serialized, and a new element is produced on
                // every access.
                return this.structure.Config.ToXElement("Structure");
            }
        }

        public AssetDTO ToDTO()
        {
            // The DTO holds just the id and the XML text of Element.
            var dto = new AssetDTO
            {
                Id = this.Id,
                XmlData = this.Element.ToString()
            };

            return dto;
        }
    }
}
