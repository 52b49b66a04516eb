/*
 * An OK/Cancel screen that edits the geodesy model's project center through a
 * Coordinate2DViewModel. HasChanges is true only for a supervisor with pending edits. Saving runs
 * the coordinate's own SaveChanges and then stores only its geographic form on the model.
 * Reverting reloads the value from geodesy.ProjectCenter.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Geodetics.Models;
using System;

namespace ElleVo.Geodetics.ViewModels
{
    internal class ProjectCenterViewModel : SaveableScreen
    {
        private readonly GeodesyModel geodesy;

        public ProjectCenterViewModel(GeodesyModel geodesy) : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            if (geodesy == null)
            {
                throw new ArgumentNullException();
            }
            this.geodesy = geodesy;
            ProjectCenter = geodesy.ProjectCenter;
        }

        public Coordinate2DViewModel ProjectCenter { get; private set; }

        /// <summary>
        /// Non-supervisors always see no changes, whatever has been edited.
        /// </summary>
        public override bool HasChanges()
        {
            return Security.IsSupervisor && ProjectCenter.HasChanges();
        }

        public override void SaveChanges()
        {
            // This must come first, because it converts edits made in projected mode into the
            // geographic half that is read next.
            ProjectCenter.SaveChanges();

            // Only save Geographic2D value
            geodesy.SetProjectCenter((Geographic2D)ProjectCenter.Geographic2D);
        }

        /// <summary>
        /// Replaces the coordinate view model with a new read from the model instead of reverting
        /// the current one.
        /// </summary>
        public override void RevertChanges()
        {
            ProjectCenter = geodesy.ProjectCenter;
        }
    }
}
