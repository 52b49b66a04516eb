/*
 * Lets the user edit one query schedule's name, query file, output folder, cron expression, query
 * duration and interval, then save or discard the edits. The constructor copies the schedule's
 * config into a working copy. Every bound property reads and writes only that copy, so the stored
 * config stays untouched until SaveChanges copies the edits back and has the schedule store them.
 * RevertChanges goes the other way and copies the stored config over the working copy. The cron
 * expression is checked through the IDataErrorInfo indexer, which also sets the flag that IsError
 * returns.
 */
using CronExpressionDescriptor;
using Cronos;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.DataArchive.Query.Models;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace ElleVo.DataArchive.Query.ViewModels
{
    /// <summary>
    /// A save-only dialog screen that reports validation messages per property through
    /// IDataErrorInfo.
    /// </summary>
    internal class ConfigureQueryScheduleViewModel : SaveableScreen, IDataErrorInfo
    {
        /// <summary>
        /// The schedule that receives the saved config and stores it.
        /// </summary>
        private QuerySchedule schedule;
        /// <summary>
        /// The config held by the schedule; it is changed only inside SaveChanges.
        /// </summary>
        private readonly QueryScheduleConfig model;
        /// <summary>
        /// The working copy that all bound properties edit; HasChanges compares it with the model.
        /// </summary>
        private QueryScheduleConfig local;

        public ConfigureQueryScheduleViewModel(QuerySchedule schedule)
            : base(DialogButtons.Save)
        {
            this.DisplayName = "Configure Query Scheduler";

            this.schedule = schedule;
            this.model = schedule.Config;
            // Editing a copy keeps unsaved changes out of the schedule's config until SaveChanges
            // runs.
            this.local = new QueryScheduleConfig(model);
        }

        public string Name
        {
            get => local.Name;
            set 
            { 
                local.Name = value; 
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string QueryPath
        {
            get => local.QueryPath;
            set 
            { 
                local.QueryPath = value; 
                NotifyOfPropertyChange(nameof(QueryPath));
            }
        }

        public string CronExpression
        {
            get => local.CronExpression;
            set 
            { 
                local.CronExpression = value; 
                NotifyOfPropertyChange(nameof(CronExpression));
            }
        }

        /// <summary>
        /// Computed on every read and has no change notification of its own, so it shows the
        /// current expression only when a binding reads it again.
        /// </summary>
        public string CronExpressionDescription
        {
            get
            {
                try
                {
                    return ExpressionDescriptor.GetDescription(CronExpression);
                }
                catch
                {
                    // Any exception from the describer, including one caused by a malformed or
                    // null expression, becomes this fixed text instead of reaching the view.
                    return "[invalid cron]";
                }
            }
        }

        /// <summary>
        /// Built fresh on each read, so the quoted interpretation at the end follows the current
        /// CronExpression.
        /// </summary>
        public string CronExpressionToolTip
        {
            get => "CRON expression for controlling how often to run query." +
                "Default is '0 0 * * *'" +
                "for every day at midnight." +
                "https://cron.help/examples for more information." +
                "  Current Query setup interpreted as : " + "'" + CronExpressionDescription + "'";
        }

        public string OutputPath
        {
            get => local.OutputPath;
            set 
            { 
                local.OutputPath = value; 
                NotifyOfPropertyChange(nameof(OutputPath));
            }
        }

        public TimeSpan QueryDuration
        {
            get => local.QueryDuration;
            set 
            { 
                local.QueryDuration = value; 
                NotifyOfPropertyChange(nameof(QueryDuration));
            }
        }

        public TimeSpan QueryInterval
        {
            get => local.QueryInterval;
            set 
            { 
                local.QueryInterval = value; 
                NotifyOfPropertyChange(nameof(QueryInterval));
            }
        }

        private RelayCommand browseCommand;
        public ICommand BrowseCommand
        {
            get 
            { 
                return browseCommand ?? (browseCommand = new RelayCommand(
                    new Action<object>((object param) => { Browse(); }),
                    new Predicate<object>((object param) => { return CanBrowse(); })));
            }
        }

        private void Browse()
        {
            // A dismissed dialog gives no name and leaves QueryPath as it was.
            var fileName = FileHelpers.GetOpenFileName("Query Files (*.*)|*.4dq", "Select Exported Query File", string.Empty);
            if (string.IsNullOrEmpty(fileName)) return;
            // Setting the property, not the field, raises the change notification so the view
            // shows the chosen file.
            QueryPath = fileName;
        }

        public bool CanBrowse()
        {
            return true;
        }

        private RelayCommand browseOutputCommand;
        public ICommand BrowseOutputCommand
        {
            get
            {
                return browseOutputCommand ?? (browseOutputCommand = new RelayCommand(
                    new Action<object>((object param) => { BrowseOutput(); }),
                    new Predicate<object>((object param) => { return CanBrowseOutput(); })));
            }
        }

        private void BrowseOutput()
        {
            // Folder picker only: the chosen folder's path comes back in FileName.
            CommonOpenFileDialog ofd = new CommonOpenFileDialog
            {
                Title = "Choose Location to save results files",
                IsFolderPicker = true,
                AddToMostRecentlyUsedList = true,
                AllowNonFileSystemItems = false,
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureReadOnly = false,
                EnsureValidNames = true,
                Multiselect = false,
                ShowPlacesList = true
            };
            // Opens in the current output folder when there is one; otherwise the dialog picks its
            // own starting place.
            if (!string.IsNullOrEmpty(OutputPath))
                ofd.InitialDirectory = OutputPath;
            // A cancelled dialog leaves OutputPath unchanged.
            if (ofd.ShowDialog() == CommonFileDialogResult.Ok)
                OutputPath = ofd.FileName;
        }

        public bool CanBrowseOutput()
        {
            return true;
        }

        /// <summary>
        /// Depends on QueryScheduleConfig.Equals to compare the working copy with the stored config
        /// by value.
        /// </summary>
        public override bool HasChanges()
        {
            return !local.Equals(model);
        }

        /// <summary>
        /// The order matters: the model takes the edits first, then the schedule is handed the
        /// updated model, and only then is it stored.
        /// </summary>
        public override void SaveChanges()
        {
            model.UpdateFrom(local);
            schedule.UpdateConfig(model);
            schedule.SaveConfig();
        }

        /// <summary>
        /// Refresh raises change notifications so the bindings show the restored values.
        /// </summary>
        public override void RevertChanges()
        {
            local.UpdateFrom(model);
            Refresh();
        }

        /// <summary>
        /// There is no object-level error message; messages come per property from the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Holds the result of the most recent indexer call, so it is only current after the view
        /// has asked for validation.
        /// </summary>
        public bool IsError()
        {
            return error;
        }

        [Flags]
        private enum PropertyFields
        {
            CronExpression = 1,
        }

        /// <summary>
        /// Starts flagged as invalid, so until CronExpression has been validated, an indexer call
        /// for any other property sets error to true.
        /// </summary>
        private PropertyFields propertyError = PropertyFields.CronExpression;
        private bool error = false;

        /// <summary>
        /// Only CronExpression is validated; any other property name returns null and leaves the
        /// flags as they are.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string res = null;
                switch (property)
                {
                    case nameof(CronExpression):
                        if (IsValidCronString(CronExpression))
                            propertyError &= (~PropertyFields.CronExpression);
                        else
                        {
                            res = "Invalid Cron Expression!";
                            propertyError |= PropertyFields.CronExpression;
                        }
                        break;
                }
                // The overall error flag is recomputed from the flags on every indexer call,
                // whatever property was asked for.
                error = (int)propertyError > 0;
                return res;
            }
        }

        /// <summary>
        /// Parsing with Cronos in its default five-field form decides validity: for example '0 0 *
        /// * *' parses and returns true, while a malformed string makes Parse throw, which returns
        /// false.
        /// </summary>
        private bool IsValidCronString(string cron)
        {
            try
            {
                var expression = Cronos.CronExpression.Parse(CronExpression);
                return true;
            }
            catch { return false; }
        }
    }
}
