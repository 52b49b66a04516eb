/*
 * Wraps a ContinuousProfile so it can be offered as a shared asset. Id, name, description and row
 * version are read straight through from the wrapped profile, and ToDTO packs the Id together with
 * the profile's XML rendering under an ADCP element.
 */
namespace ElleVo.AdcpProfiler.NetworkServices
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml.Linq;
    using ElleVo.AdcpProfiler.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.NetworkService.Models;
    using ElleVo.NetworkServices.DataService;

    internal class AdcpAsset : ISharedAsset, IUniqueName
    {
        /// <summary>
        /// Never null after construction. Every property reads through it, so later changes to the
        /// profile show up in this asset.
        /// </summary>
        private ContinuousProfile adcp;

        public AdcpAsset(ContinuousProfile adcp)
        {
            if (adcp == null)
            {
                throw new ArgumentNullException();
            }

            this.adcp = adcp;
        }

        public Guid Id
        {
            get { return this.adcp.Id;  }
        }

        public string Name
        {
            get { return this.adcp.Name;  }
        }
        public string Description
        {
            get { return this.adcp.Description; }
        }

        public string Version
        {
            get { return this.adcp.RowVersion; }
        }

        public XElement Element
        {
            get { return this.adcp.ToUniqueIdElement((XName)"ADCP"); }
        }

        public AssetDTO ToDTO()
        {
            return new AssetDTO() { Id = this.Id, XmlData = this.Element.ToString() };
        }
    }
}
