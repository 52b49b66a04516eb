/*
 * Builds a layout item id from a namespace Guid and a tool name, so the same pair always gives the
 * same id.
 */
using System;
using ElleVo.Common.Helpers;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	internal static class ToolExtensions
	{
		public static Guid CreateLayoutItemId(this Guid namespaceId, string toolName)
		{
			return GuidUtility.Create(namespaceId, toolName);
		}
	}
}
