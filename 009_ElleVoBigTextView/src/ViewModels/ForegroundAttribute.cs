/*
 * Property attribute that carries the Brush to draw a value with; the parameterless form uses
 * black.
 */
namespace ElleVo.BigTextView.ViewModels
{
    #region Using directives

using System;
using System.Windows.Media;

    #endregion

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ForegroundAttribute : Attribute
    {
        public ForegroundAttribute()
        {
            this.Brush = Brushes.Black;
        }

        public ForegroundAttribute(Brush brush)
        {
            this.Brush = brush;
        }

        public Brush Brush { get; private set; }
    }
}
