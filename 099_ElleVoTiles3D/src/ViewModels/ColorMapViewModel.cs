/*
 * Exposes one ColorMapConfig's name and brush for binding, writing edits straight into that
 * config. AvailableBrushes is passed in so that every row offers the same brush choices.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using System;

namespace ElleVo.Tiles3D.ViewModels
{
    internal class ColorMapViewModel : BindableObject
    {
        public ColorMapViewModel(ColorMapConfig config, IObservableCollection<Tuple<ColormapBrushType, string>> availableBrushes)
        {
            Config = config;
            AvailableBrushes = availableBrushes;
        }

        public ColorMapConfig Config { get; private set; }

        public IObservableCollection<Tuple<ColormapBrushType, string>> AvailableBrushes { get; }

        public Guid Id => Config.Id;
        
        /// <summary>
        /// The setters raise no property-change notification of their own.
        /// </summary>
        public string Name 
        { 
            get => Config.Name;
            set => Config.Name = value;
        }

        public ColormapBrushType Brush
        {
            get => Config.Brush;
            set => Config.Brush = value;
        }
    }

}
