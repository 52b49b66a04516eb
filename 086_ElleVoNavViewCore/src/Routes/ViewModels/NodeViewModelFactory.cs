/*
 * Marked with the MEF Export attribute so that a composition container can create it; its
 * constructor does nothing and it has no other members.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;

using ElleVo.Common;
using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    [Export]

    public class NodeViewModelFactory
    {
        public NodeViewModelFactory()
        {
        }
    }
}
