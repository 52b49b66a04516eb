using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.Modules.Explorer
{
    /// <summary>
    /// With no creation policy on either side, MEF hands the same instance to every importer of
    /// ISystemExplorer.
    /// </summary>
    [Export(typeof(ISystemExplorer))]
    public class SystemExplorer : ExplorerModel, ISystemExplorer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorer"/> class.
        /// </summary>
        /// <param name="eventAggregator">The events.</param>
        [ImportingConstructor]
        public SystemExplorer(IEventAggregator eventAggregator)
            : base(
                eventAggregator)
        {
        }
    }
}
