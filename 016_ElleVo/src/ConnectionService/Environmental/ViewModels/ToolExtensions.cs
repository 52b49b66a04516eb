/*
 * Extension that derives a Guid for a tool's layout item from a namespace Guid and the tool's
 * name.
 */
using System;
using ElleVo.Common.Helpers;
namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    internal static class ToolExtensions
    {
        public static Guid CreateLayoutItemId(this Guid namespaceId, string toolName)
        {
            return GuidUtility.Create(namespaceId, toolName);
        }
    }
}
