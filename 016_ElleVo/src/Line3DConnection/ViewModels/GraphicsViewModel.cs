/*
 * Wraps a Line3DGraphics and hands change tracking, saving and reverting to a
 * LineEntityConfigViewModel built over its LineConfig.
 */
using System;
using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Line3DConnection.ViewModels
{
    class GraphicsViewModel : BindableObject
    {
        public GraphicsViewModel(Line3DGraphics line3DGraphics)
        {
            // Rejected here because a null would leave LineViewModel unset, and every other method
            // dereferences it.
            if (line3DGraphics == null)
                throw new ArgumentNullException();

            Line3DGraphics = line3DGraphics;
        }

        public Line3DGraphics Line3DGraphics
        {
            get { return line3DGraphics; }
            protected set
            {
                // Assigning the same instance keeps the existing LineViewModel and its unsaved
                // edits, while a different instance replaces it with a fresh one.
                if (line3DGraphics != value)
                {
                    line3DGraphics = value;
                    LineViewModel = new LineEntityConfigViewModel(line3DGraphics.LineConfig);
                }
            }
        }

        public LineEntityConfigViewModel LineViewModel { get; private set; }

        public bool HasChanges()
        {
            return LineViewModel.HasChanges();
        }

        public void SaveChanges()
        {
            if (HasChanges())
                LineViewModel.SaveChanges();
        }

        public void RevertChanges()
        {
            LineViewModel.RevertChanges();
        }

        private Line3DGraphics line3DGraphics;
    }
}
