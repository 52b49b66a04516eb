/*
 * Holds a ruler's two map-space endpoints and lets callers broadcast changes or deletion; setting
 * the endpoints raises nothing, so whoever changes them must call NotifyChanged.
 */
using System;
using System.Windows;

namespace ElleVo.Maps.Tools
{
    internal class SharedRuler
    {
        public Point StartMap
        {
            get;
            set;
        }

        public Point EndMap
        {
            get;
            set;
        }

        public event EventHandler Changed;

        public void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Deleted;

        public void NotifyDeleted()
        {
            Deleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
