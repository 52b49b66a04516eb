/*
 * Builds a layout item Guid for a tool from a namespace Guid and the tool's name through
 * GuidUtility.Create.
 */
using System;

#pragma warning disable IDE1006 // Disable Naming Styles

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    internal static class ToolExtensions
    {
        public static Guid CreateLayoutItemId(this Guid namespaceId, string toolName)
        {
            return Common.Helpers.GuidUtility.Create(namespaceId, toolName);
        }
    }
}
