using System;
using System.Threading.Tasks;
using System.Xml.Linq;

using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Controller persisted as XML and loaded per project; ToXElement and FromXElement should
    /// round-trip the same element names.
    /// </summary>
    public interface INetworkServiceController : INetworkServiceClientProvider, IHaveServerConfig
    {
        /// <summary>
        /// Write out the network service controller as an XML element
        /// </summary>
        /// <param name="name">The name to use for the XML element</param>
        XElement ToXElement(XName name);

        /// <summary>
        /// Initialize the <see cref="INetworkServiceController"/> from an xml element.
        /// </summary>
        /// <param name="element">The element to initialize from.</param>
        void FromXElement(XElement element);

        /// <summary>
        /// Gets the job runner.
        /// </summary>
        /// <value>
        /// The job runner.
        /// </value>
        IJobRunner JobRunner { get; }

        /// <summary>
        /// Occurs when [project configuration changed].
        /// </summary>
        event EventHandler ConfigChanged;

        /// <summary>
        /// Loads this instance settings from the project file.
        /// </summary>
        Task LoadAsync();

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        void Unload();

        /// <summary>
        /// Initializes this instance with the specified shell.
        /// </summary>
        /// <param name="shell">The shell.</param>
        void Initialize(IShell shell);
    }
}
