/*
 * Lets a dialog configure a shape file background by labelling its type and copying the background
 * model's file name and load state into view model properties.
 */
using System;
using System.IO;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Backgrounds.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.Backgrounds.ViewModels
{
    internal class ConfigureShapeFileBackgroundViewModel : ConfigureBackgroundViewModel
    {
        #region Constructors

        public ConfigureShapeFileBackgroundViewModel(ShapeFileBackground background, DialogButtons buttons) : base(
            background, buttons)
        {
        }

        #endregion

        #region Property Definitions

        public override string Type => "Shape File";

        /// <summary>
        /// Because of the "as" cast, this is null if the base holds any other background type.
        /// </summary>
        private ShapeFileBackground ShapeFileBackground => background as ShapeFileBackground;

        #endregion

        #region Event and Action Handling

        /// <summary>
        /// Refreshes the bound file name and load flag from the shared background.
        /// </summary>
        private void OnComplete()
        {
            FileName = background.FileName;
            IsFileLoaded = background.IsFileLoaded;
        }

        #endregion

        #region MiscellaneousFunctions

        protected override void Reset()
        {
        }

        #endregion
    }
}
