/*
 * A coroutine result that opens a root model as a popup through the imported window manager. It
 * reports completion at once, without waiting for the popup to close.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Framework.Results
{
    public class ShowPopupResult : IResult
    {
        readonly object rootModel;
        readonly object _context;
        readonly IDictionary<string, object> settings;

        public event EventHandler<ResultCompletionEventArgs> Completed;

        [Import]
        public IWindowManager WindowManager { get; set; }

        public ShowPopupResult(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            this.rootModel = rootModel;
            _context = context;
            this.settings = settings;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            // WindowManager is filled by MEF import, so the result must be composed before
            // Execute; otherwise this call hits a null reference.
            WindowManager.ShowPopup(rootModel, _context, settings);
            Completed?.Invoke(this, new ResultCompletionEventArgs());
        }
    }
}
