/*
 * Base class for a tool pane that holds a collection of screens, only one active at a time, and
 * exposes layout-item properties (id, selection, visibility, preferred placement and size) with
 * change notification. Update stores the pane's index and derives a per-tool XML config path
 * inside the workspace directory; LoadState and SaveState are overridable hooks, and the default
 * save returns an empty element. Closing runs the CanClose coroutine and reports whether it was
 * cancelled, and the default sequence never cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Framework.Services;

namespace ElleVo.Framework.Framework
{
    public abstract class ConductorOneActiveTool : Conductor<Screen>.Collection.OneActive, ITool
    {
        private bool isSelected;
        private bool isVisible;
        private ICommand closeCommand;

        protected ConductorOneActiveTool(Guid id)
        {
            Id = id;
            PreferredLocation = PaneLocation.Center;
        }

        // ILayoutItem members

        public Guid Id { get; }

        /// <summary>
        /// Uses the Guid's string form, so the content id stays the same for as long as Id does.
        /// </summary>
        public string ContentId => Id.ToString();

        public int Index { get; private set; }

        public string ConfigFilePath { get; private set; }

        public virtual ImageSource IconSource => null!;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                NotifyOfPropertyChange(nameof(IsVisible));
            }
        }

        public PaneLocation PreferredLocation { get; set; }

        public virtual double PreferredWidth => 800;

        public virtual double PreferredHeight => 600;

        /// <summary>
        /// Created on first access and cached; its can-execute delegate always returns true.
        /// </summary>
        public ICommand CloseCommand =>
            closeCommand ?? (closeCommand = new RelayCommand(p => TryClose(), p => true));

        // IGuardClose

        public override void CanClose(Action<bool> callback) =>
            Coroutine.BeginExecute(CanClose().GetEnumerator(), null, (s, e) => callback(!e.WasCancelled));

        /// <summary>
        /// Subclasses can yield results that cancel; any cancelled result makes the overriding
        /// CanClose report false.
        /// </summary>
        protected virtual IEnumerable<IResult> CanClose()
        {
            yield return new ConfirmResult();
        }

        public void Update(IWorkspace workspace, int index)
        {
            Index = index;

            var toolName = GetType().Name;

            // For example, a type named LogTool at index 2 gives "LogTool_2", and then
            // "LogTool_2.xml" in the workspace directory.
            var textualIndex = $"{toolName}_{index}";
            var textualPath = Path.Combine(workspace.WorkspaceDirectory, textualIndex);

            ConfigFilePath = Path.ChangeExtension(textualPath, ".xml");
        }

        public virtual void LoadState(XElement state)
        {
        }

        public virtual XElement SaveState(XName name)
        {
            return new XElement(name);
        }

        /// <summary>
        /// Completes at once without cancelling, so the default close check always allows closing.
        /// </summary>
        private class ConfirmResult : IResult
        {
            public event EventHandler<ResultCompletionEventArgs>? Completed;

            public void Execute(CoroutineExecutionContext context)
            {
                Completed?.Invoke(this, new ResultCompletionEventArgs
                {
                    WasCancelled = false
                });
            }
        }
    }
}
