/*
 * Presents one local Pipeline as a shared asset for network synchronization. Each property reads
 * through to the wrapped pipeline when it is accessed, so the values follow later edits. The
 * asset's version is the pipeline's RowVersion.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;
using ElleVo.Pipelines.Models;
using System.Xml.Linq;

namespace ElleVo.Pipelines.NetworkServices
{
    /// <summary>
    /// A local pipeline that can be synchronized to the network.
    /// </summary>
    internal class PipelineAsset : ISharedAsset
    {
        #region Fields

        private readonly Pipeline pipeline;

        #endregion

        #region Constructors

        public PipelineAsset( Pipeline pipeline )
        {
            // A null pipeline is rejected here, so none of the members below need their own null
            // checks.
            if ( pipeline is null )
            {
                throw new ArgumentNullException();
            }

            this.pipeline = pipeline;
        }

        #endregion

        #region ISharedAsset Members

        public Guid Id => pipeline.Id;

        public string Name => pipeline.Name;

        public string Description => pipeline.Description;

        public string Version => pipeline.RowVersion;

        /// <summary>
        /// The pipeline is serialized again under a "Pipeline" element on each access; nothing is
        /// cached.
        /// </summary>
        public XElement Element => pipeline.ToXElement( "Pipeline" );

        public AssetDTO ToDTO()
        {
            // The DTO carries only the Id and the XML text; name, description and version are not
            // copied into it.
            return new AssetDTO() { Id = Id, XmlData = Element.ToString() };
        }

        #endregion
    }
}
