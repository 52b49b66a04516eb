/*
 * A coroutine result that resolves a tool, either from the IoC container or from a given instance.
 * It hands the tool to the imported shell with an optional instance limit, then completes
 * immediately rather than waiting for the tool to close.
 */
using Caliburn.Micro;
using ElleVo.Framework.Services;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.Framework.Results
{
    public class ShowToolResult<TTool> : OpenResultBase<TTool> where TTool : ITool
    {
        [Import]
        private IShell shell;
        private readonly int? maxInstances = null;
        readonly Func<TTool> toolLocator = () => IoC.Get<TTool>();

        public ShowToolResult(int? maxInstances = null)
        {
            this.maxInstances = maxInstances;
        }

        public ShowToolResult(TTool tool, int? maxInstances = null)
        {
            this.toolLocator = () => tool;
            this.maxInstances = maxInstances;
        }

        public override void Execute(CoroutineExecutionContext context)
        {
            var tool = toolLocator();
            OnInstanceResolved?.Invoke(tool);
            // The shut-down callback fires only when the tool is deactivated with WasClosed set,
            // not on a deactivation that leaves it open.
            tool.Deactivated += (s, e) =>
            {
                if (!e.WasClosed)
                {
                    return;
                }
                OnShutDown?.Invoke(tool);
                return;
            };
            shell.ShowTool(tool, maxInstances);
            OnCompleted(null);
        }
    }
}
