/*
 * Staged editor page for a crane's name and description. Edits go into local fields, and the Crane
 * is only changed when SaveChanges runs. Assigning the crane copies its current values in, which
 * is how both the constructor and RevertChanges reset the page.
 */
using Caliburn.Micro;
using ElleVo.Cranes.LocalizedResources;
using ElleVo.Cranes.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System;

namespace ElleVo.Cranes.ViewModels
{
    internal class AttributesPageViewModel : ConfigurationPageViewModelBase
    {
        #region Private Properties
        private Crane crane;
        private string name;
        private string description;
        #endregion

        #region Constructors
        public AttributesPageViewModel(Crane crane,
            DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel)
            : base(dialogButtons)
        {
            DisplayName = Strings.Attributes;
            Crane = crane;
        }
        #endregion

        #region ConfigurationPageViewModelBase Properties
        /// <summary>
        /// The setter copies Name and Description from the crane, so the page always starts from
        /// the crane's stored values.
        /// </summary>
        private Crane Crane
        {
            get => crane;
            set
            {
                crane = value;
                Name = crane.Name;
                Description = crane.Description;
            }
        }

        public string Name
        {
            get => name;

            set
            {
                name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public override string Description
        {
            get => description;

            set
            {
                description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }
        #endregion

        #region ConfigurationPageViewModelBase Functions
        /// <summary>
        /// Only the name is required; an empty or null description still passes.
        /// </summary>
        public override bool IsValid() => !String.IsNullOrWhiteSpace(name);

        /// <summary>
        /// Each value is written only when it differs from the crane's, so unchanged values are
        /// left alone.
        /// </summary>
        public override void SaveChanges()
        {
            if (crane.Name != name)
                crane.Name = name;

            if (crane.Description != description)
                crane.Description = description;
        }

        /// <summary>
        /// Assigning the same crane again reloads both values and raises the change notifications,
        /// discarding edits.
        /// </summary>
        public override void RevertChanges() => Crane = crane;

        /// <summary>
        /// Uses string equality, so a change in letter case or whitespace counts as a change.
        /// </summary>
        public override bool HasChanges() =>
            crane.Name != name ||
            crane.Description != description;
        #endregion
    }
}
