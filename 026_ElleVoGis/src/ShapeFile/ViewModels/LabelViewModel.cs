/*
 * Holds label styling for binding: font family, style and size, foreground colour, and a visible
 * range given by MinVisible and MaxVisible. Each setter returns early when the value is unchanged,
 * and otherwise stores it and raises a property change notification, so bindings see only real
 * changes. SystemFontFamilies and FontSizes supply the choices a view can list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.ViewModel;

namespace ElleVo.Gis.ShapeFile.ViewModels;

internal class LabelViewModel : BindableObject
{
    private FontFamily family;
    private double size;
    private FontStyle style;
    private FontWeight weight;
    private Color foreground;
    private double displacementX;
    private double displacementY;
    private double minVisible;
    private double maxVisible;

    public LabelViewModel()
    {
    }

    public FontFamily FontFamily
    {
        get => family;
        set
        {
            // The equality check stops a repeated assignment from raising a notification.
            if (value.Equals(family))
            {
                return;
            }

            family = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// Read from the WPF list of installed fonts on each access.
    /// </summary>
    public ICollection<FontFamily> SystemFontFamilies => Fonts.SystemFontFamilies;

    public FontStyle FontStyle
    {
        get => style;
        set
        {
            if (value.Equals(style))
            {
                return;
            }

            style = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// The iterator runs again on every enumeration and yields 15 preset sizes from 8 to 72 in
    /// ascending order; FontSize itself accepts any value.
    /// </summary>
    public IEnumerable<double> FontSizes
    {
        get
        {
            yield return 8;
            yield return 9;
            yield return 10;
            yield return 12;
            yield return 14;
            yield return 16;
            yield return 18;
            yield return 20;
            yield return 22;
            yield return 24;
            yield return 26;
            yield return 28;
            yield return 36;
            yield return 48;
            yield return 72;
        }
    }

    public double FontSize
    {
        get => size;
        set
        {
            if (value.Equals(size))
            {
                return;
            }

            size = value;
            NotifyOfPropertyChange();
        }
    }

    public Color Foreground
    {
        get => foreground;
        set
        {
            // Colors compare by their channel values, so assigning an equal colour does not
            // notify.
            if (foreground == value)
            {
                return;
            }

            foreground = value;
            NotifyOfPropertyChange();
        }
    }

    public double MinVisible
    {
        get => minVisible;
        set
        {
            // An exact double comparison is used, so any differing value, however small the
            // difference, raises a notification.
            if (minVisible == value)
            {
                return;
            }

            minVisible = value;
            NotifyOfPropertyChange();
        }
    }

    public double MaxVisible
    {
        get => maxVisible;
        set
        {
            if (maxVisible == value)
            {
                return;
            }

            maxVisible = value;
            NotifyOfPropertyChange();
        }
    }
}
