/*
 * Adapts a PressureCap to the shared-asset interface: the cap's row version serves as the asset
 * version, and Element serialises the cap under the element name "PressureCap".
 */
namespace ElleVo.SubseaStructures.NetworkServices
{
    using System;
    using System.Xml.Linq;
    using Common.Interfaces;
    using Models;
    using NetworkService.Models;
    using ElleVo.NetworkServices.DataService;

    internal class PressureCapAsset : ISharedAsset, IUniqueName
    {
        private readonly PressureCap pressureCap;

        public PressureCapAsset(PressureCap pressureCap)
        {
            if (pressureCap == null)
            {
                throw new ArgumentNullException();
            }

            this.pressureCap = pressureCap;
        }

        public Guid Id => pressureCap.Id;

        public string Name => pressureCap.Name;

        public string Description => pressureCap.Description;

        public string Version => pressureCap.RowVersion;

        /// <summary>
        /// A new XElement is built on each read, so ToDTO captures the cap's state at the moment it
        /// is called.
        /// </summary>
        public XElement Element => pressureCap.ToXElement("PressureCap");

        public AssetDTO ToDTO()
        {
            AssetDTO assetDTO = new AssetDTO();
            assetDTO.Id = Id;
            assetDTO.XmlData = Element.ToString();
            return assetDTO;
        }
    }
}
