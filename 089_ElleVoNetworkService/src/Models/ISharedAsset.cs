/*
 * A contract for a uniquely named shared asset that has a version and an XML element, and that
 * converts to a DTO.
 */
using System.Xml.Linq;

using ElleVo.Common.Interfaces;
using ElleVo.NetworkServices.DataService;

namespace ElleVo.NetworkService.Models
{
    public interface ISharedAsset : IUniqueName
    {
        string Version { get; }

        XElement Element { get; }

        AssetDTO ToDTO();
    }
}
