/*
 * Wraps a Cat model as a shareable asset, exposing its id, name, description and row version and
 * serialising it to an XML element named "Cat". ToDTO packs the id and that XML text into an
 * AssetDTO.
 */
namespace ElleVo.SubseaStructures.NetworkServices
{
    using System;
    using System.Xml.Linq;
    using Common.Interfaces;
    using Models;
    using NetworkService.Models;
    using ElleVo.NetworkServices.DataService;

    internal class CatAsset : ISharedAsset, IUniqueName
    {
        private readonly Cat cat;

        public CatAsset(Cat cat)
        {
            // A null cat is rejected here, so every property can read it without further checks.
            if (cat == null)
            {
                throw new ArgumentNullException();
            }

            this.cat = cat;
        }

        public Guid Id => cat.Id;

        public string Name => cat.Name;

        public string Description => cat.Description;

        public string Version => cat.RowVersion;

        public XElement Element => cat.ToXElement("Cat");

        public AssetDTO ToDTO()
        {
            AssetDTO assetDTO = new AssetDTO();
            assetDTO.Id = Id;
            assetDTO.XmlData = Element.ToString();
            return assetDTO;
        }
    }
}
