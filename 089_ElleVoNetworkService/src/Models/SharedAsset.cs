/*
 * Holds a shared asset as parsed XML plus optional blobs, and converts to and from the AssetDTO
 * transfer form.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.NetworkService.Models
{
    using System;
    using NetworkServices.DataService;
    using Common.Interfaces;


    public class SharedAsset : IUniqueName
    {
        public static SharedAsset FromDTO(AssetDTO dto, IReadOnlyList<IDbBlob> blobs = null)
            => new SharedAsset
            {
                Id = dto.Id,
                Version = dto.Version,
                Element = XElement.Parse(dto.XmlData),
                Blobs = blobs
            };

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public XElement Element { get; set; }

        public IReadOnlyList<IDbBlob> Blobs { get; set; }

        /// <summary>
        /// Only Id and the XML, written without formatting, go into the DTO; Version, Name,
        /// Description and Blobs are not carried over.
        /// </summary>
        public AssetDTO ToDTO()
            => new AssetDTO
            {
                Id = Id,
                XmlData = Element.ToString(SaveOptions.DisableFormatting)
            };
    }
}
